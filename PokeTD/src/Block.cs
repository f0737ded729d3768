/*
 * Represents one grid tile with its tileset id, pixel position and tower flag, plus pathfinding
 * state for a search: a distance, the neighbor to step to, and whether the block has been visited.
 * reset clears that state between searches, and isWalkable combines the tower flag with the tile's
 * row in Globals.tilesetDS.
 */
using System.Linq;
using Microsoft.Xna.Framework;

namespace PokeTD
{
    class Block
    {
        //Variablen
        public static int BlockWidth = 32;
        public static int BlockHeight = 32;
        private int _TileID;
        private Vector2 _Position;
        private bool _hasTower;
        private int _distance;
        private Block _bestNeighbor;
        private bool _lookedAt;

        //Konstruktor
        public Block(int TileID, Vector2 position)
        {
            this.TileID = TileID;
            this.Position = position;
            this.HasTower = false;
            // Setting Distance also sets LookedAt to true, so LookedAt must be cleared after it,
            // as the lines below do; -1 marks that no distance has been found yet.
            this.Distance = -1;
            this.BestNeighbor = null;
            this.LookedAt = false;
        }


        /// <summary>
        /// Restores the same pathfinding defaults as the constructor, in the same order, and leaves
        /// tile id, position and tower flag untouched.
        /// </summary>
        public void reset()
        {
            this.Distance = -1;
            this.BestNeighbor = null;
            this.LookedAt = false;
        }




        //Properties
        public int TileID
        {
            get { return _TileID; }
            set { _TileID = value; }
        }
        public Vector2 Position
        {
            get { return _Position; }
            set { _Position = value; }
        }
        public int X
        {
            get { return (int)Position.X; }
            // Writes the backing field because Vector2 is a struct; the getter truncates the float
            // coordinate to int.
            set { _Position.X = value; }
        }
        public int Y
        {
            get { return (int)Position.Y; }
            set { _Position.Y = value; }
        }
        public bool HasTower
        {
            get { return _hasTower; }
            set { _hasTower = value; }
        }
        public int Distance
        {
            get { return _distance; }
            // Any distance assignment, including -1, also marks the block as looked at.
            set { _distance = value; LookedAt = true; }
        }
        public Block BestNeighbor
        {
            get { return _bestNeighbor; }
            set { _bestNeighbor = value; }
        }
        public bool LookedAt
        {
            get { return _lookedAt; }
            set { _lookedAt = value; }
        }



        public bool isWalkable()
        {
            // A tower makes any tile unwalkable; otherwise the first tileset row with this id
            // decides, and First throws if no row matches.
            if (HasTower) { return false; }

            var TileRows = Globals.tilesetDS.Tile.Where(a => a.id == (TileID));
            var SelectedTile = TileRows.Select(a => a.isWalkable);
            return SelectedTile.First();
        }

    }
}
