/*
 * Holds a grid of tiles read from a resource file and computes the routes enemies take across it.
 * The constructor calls loadMap, which reads three resources in order: a tileset dataset (stored
 * both in Globals.tilesetDS and in a private copy), a wave dataset, and a binary block. The binary
 * block holds the map's name, start money, start and end cells, and one tile byte per cell.
 * loadMap then computes a walking path and a flying path from the start cell to the end cell.
 * pathToEndBlock keeps its search bookkeeping on the Block objects themselves and resets every
 * block first, so only one search can run at a time. Draw and DrawToTexture render each cell with
 * the WorldTextures entry chosen by the block's TileID.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;

namespace PokeTD
{
    class Map
    {
        /// <summary>
        /// Screen offset at which Draw places the top-left tile.
        /// </summary>
        Vector2 _RenderRoot;
        /// <summary>
        /// Indexed [row, column], that is [y, x]. GetBlock and SetBlock take (x, y) and swap the
        /// order, so go through them rather than indexing directly.
        /// </summary>
        Block[,] _Blocks;
        Block _startBlock;
        Block _endBlock;
        List<Vector2> _defaultPath;
        List<Vector2> _flyingPath;
        /// <summary>
        /// Indexed by tile ID: a block with TileID n is drawn with entry n, so every ID used on the
        /// grid needs an entry here.
        /// </summary>
        List<Texture2D> WorldTextures = new List<Texture2D>();
        string _name = "";
        string _path;
        int _startMoney;
        PokeData.WavesDS _waveData;
        PokeData.TilesetDS _tilesetData;

        public Map(Vector2 RootVec, List<Texture2D> WorldTextures, string path)
        {
            this.RenderRoot = RootVec;
            this.WorldTextures = WorldTextures;
            _path = path;

            loadMap(path);
        }

        public void loadMap(string path)
        {
            using System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            System.IO.MemoryStream memoryStream;
            using System.Resources.ResourceReader reader = new System.Resources.ResourceReader(fs);

            byte[] data;
            string type;

            reader.GetResourceData("tileset", out type, out data);
            memoryStream = new System.IO.MemoryStream(data);
            // The global dataset is replaced on every load, so after several maps are loaded it
            // holds the last one. The copy kept in _tilesetData stays tied to this map.
            Globals.tilesetDS = new PokeData.TilesetDS();
            Globals.tilesetDS.BeginInit();
            Globals.tilesetDS.ReadXml(memoryStream);
            Globals.tilesetDS.EndInit();
            _tilesetData = (PokeData.TilesetDS)Globals.tilesetDS.Copy();

            reader.GetResourceData("content", out type, out data);
            memoryStream = new System.IO.MemoryStream(data);
            _waveData = new PokeData.WavesDS();
            _waveData.BeginInit();
            _waveData.ReadXml(memoryStream);
            _waveData.EndInit();

            reader.GetResourceData("mapdata", out type, out data);
            memoryStream = new System.IO.MemoryStream(data);

            // The reads below must follow the file's byte layout exactly: an Int32, a
            // length-prefixed string, an Int16, an Int32 start money, then the start and end cells
            // as Int32 x followed by Int32 y.
            System.IO.BinaryReader br = new System.IO.BinaryReader(memoryStream);

            br.ReadInt32(); //ID nur f√ºr Datenbankkompatibilit√§t, entscheidend ist der wert
            _name = br.ReadString();            
            br.ReadInt16(); //Schwierigkeitsgrad f√ºr zuk√ºnfitge entwcicklung
            _startMoney = br.ReadInt32();
            Vector2 startLoc = new Vector2(br.ReadInt32(),br.ReadInt32());
            Vector2 endLoc = new Vector2(br.ReadInt32(), br.ReadInt32());

            // The first Int32 read becomes the first array dimension (Height) and the second
            // becomes Width, so the file stores the row count first. For example, 15 then 20 gives
            // 15 rows of 20 columns.
            _Blocks = new Block[br.ReadInt32(), br.ReadInt32()];

            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    // One byte per cell, row by row from the top. Tile IDs therefore range from 0
                    // to 255.
                    Block block = new Block(br.ReadByte(), new Vector2(x,y));
                    SetBlock(x, y, block);
                }
            }
            br.Close();

            StartBlock = GetBlock((int)startLoc.X, (int)startLoc.Y);
            EndBlock = GetBlock((int)endLoc.X, (int)endLoc.Y);
            // When the end cannot be reached, pathToEndBlock returns null. The DefaultPath setter
            // turns that into an empty list, and MapSelectionScreen uses the empty list to skip
            // the map.
            DefaultPath = pathToEndBlock(StartBlock, false);
            FlyingPath = pathToEndBlock(StartBlock, true);
        }

        /// <summary>
        /// Best-first search toward EndBlock. The start's direct neighbours are seeded at distance
        /// 1. The loop then repeatedly takes the open block with the lowest score (Distance plus
        /// straight-line distance to the end), marks it LookedAt, and gives each neighbour a
        /// Distance one higher than the current block's, plus a back-link, when that is shorter.
        /// The result lists cell positions from the first step after vs up to and including
        /// EndBlock; vs itself is left out. Returns null if the end is never reached.
        /// </summary>
        public List<Vector2> pathToEndBlock(Block vs, bool flying)
        {
            List<Block> nachbarnAnalyisieren = new List<Block>();

            foreach (Block block in _Blocks)
            {
                block.reset();
            }

            // A Distance of -1 marks a block as not yet seen. Setting the start to 0 stops it from
            // being added to the open list again.
            vs.Distance = 0;

            List<Block> l = getNeighborsOf(vs, flying);
            for (int i = 0; i < l.Count; i++)
            {
                Block b = l[i];
                b.Distance = 1;
                b.BestNeighbor = vs;
                nachbarnAnalyisieren.Add(b);
            }

            // Stops as soon as the end block is taken from the open list, or when no open blocks
            // remain.
            while (nachbarnAnalyisieren.Count != 0 && EndBlock.LookedAt == false)
            {
                Block current = getMinimalElement(nachbarnAnalyisieren);
                nachbarnAnalyisieren.Remove(current);
                current.LookedAt = true;
                l = getNeighborsOf(current, flying);
                for (int i = 0; i < l.Count; i++)
                {
                    Block b = l[i];

                    // A block is added to the open list only when first seen, so the list never
                    // holds duplicates.
                    if (b.Distance == -1)
                    {
                        nachbarnAnalyisieren.Add(b);
                    }

                    // A shorter route lowers the Distance of a block that is already open and
                    // points its back-link at the current block.
                    if (b.Distance == -1 || ((current.Distance + 1) < b.Distance))
                    {
                        b.Distance = current.Distance + 1;
                        b.BestNeighbor = current;
                    }
                }
            }

            List<Vector2> PfadHierher = new List<Vector2>();
            // The path is rebuilt by following back-links from the end until reaching vs. For
            // example, if EndBlock is a direct neighbour of vs, the loop inserts the end's
            // position once and stops, giving a one-element path.
            if (EndBlock.LookedAt == true)
            {
                Block curB = EndBlock;
                do
                {
                    PfadHierher.Insert(0, curB.Position);
                    curB = curB.BestNeighbor;
                }
                while (curB != vs);
                return PfadHierher;
            }
            else
                return null;
        }

        /// <summary>
        /// Checks up, down, left and right, in that order, skipping cells outside the grid. For
        /// walking, a neighbour must be walkable; for flying, every in-bounds neighbour counts. The
        /// block itself is never tested.
        /// </summary>
        private List<Block> getNeighborsOf(Block element, bool flying)
        {
            int x = element.X;
            int y = element.Y;

            List<Block> l = new List<Block>();
            if (y > 0)
            {
                if (flying || GetBlock(x, y - 1).isWalkable())
                {
                    l.Add(GetBlock(x, y - 1));
                }
            }

            if (y < Height - 1)
            {
                if (flying || GetBlock(x, y + 1).isWalkable())
                {
                    l.Add(GetBlock(x, y + 1));
                }
            }

            if (x > 0)
            {
                if (flying || GetBlock(x - 1, y).isWalkable())
                {
                    l.Add(GetBlock(x - 1, y));
                }
            }

            if (x < Width - 1)
            {
                if (flying || GetBlock(x + 1, y).isWalkable())
                {
                    l.Add(GetBlock(x + 1, y));
                }
            }

            return l;
        }

        /// <summary>
        /// Score = Distance + Euclidean distance to EndBlock. For example, a block at Distance 2
        /// whose cell is 3 columns and 4 rows from the end scores 2 + 5 = 7. Ties keep the earlier
        /// block because the comparison is strict. An empty list returns null.
        /// </summary>
        private Block getMinimalElement(List<Block> w)
        {
            Block current = null;
            foreach (Block b in w)
            {
                int difx = Math.Abs(EndBlock.X - b.X);
                int dify = Math.Abs(EndBlock.Y - b.Y);

                double p = Math.Sqrt(difx * difx+dify*dify);

                double p2 = 0;

                if (current != null)
                {
                    int difx2 = Math.Abs(EndBlock.X - current.X);
                    int dify2 = Math.Abs(EndBlock.Y - current.Y);

                    p2 = Math.Sqrt(difx2 * difx2 + dify2 * dify2);
                }

                if(current == null || (b.Distance+p) < (current.Distance+p2))
                {
                    current = b;
                }
            }
            return current;
        }

        public Block GetBlock(int x, int y)
        {
            return _Blocks[y, x];
        }

        public void SetBlock(int x, int y, Block block)
        {
            // The block's own X and Y are overwritten with its grid cell, so its coordinates
            // always match where it is stored.
            block.X = x;
            block.Y = y;
            _Blocks[y, x] = block;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            // The tile at column x, row y is drawn at RenderRoot plus (x*BlockWidth,
            // y*BlockHeight), scaled to the block size.
            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    Block block = GetBlock(x, y);
                    Texture2D texture = WorldTextures[block.TileID];
                    spriteBatch.Draw(texture, new Rectangle(x * Block.BlockWidth + (int)RenderRoot.X, y * Block.BlockHeight + (int)RenderRoot.Y, Block.BlockWidth, Block.BlockHeight), Color.White);
                }
            }
        }

        /// <summary>
        /// position of the tile rendering-start
        /// all tiles 32x32
        /// </summary>
        public Vector2 RenderRoot
        {
            get { return _RenderRoot; }
            set
            {
                _RenderRoot = value;
            }
        }

        /// <summary>
        /// if you use the automatic rendering, use this attribute to set the abs. X coordinate of the tile rendering-start
        /// </summary>
        public int X
        {
            // The float coordinate is cut down to an int.
            get { return (int)_RenderRoot.X; }
            set
            {
                _RenderRoot.X = value;
            }
        }

        /// <summary>
        /// if you use the automatic rendering, use this attribute to set the abs. Y coordinate of the tile rendering-start
        /// </summary>
        public int Y
        {
            get { return (int)_RenderRoot.Y; }
            set
            {
                _RenderRoot.Y = value;
            }
        }

        /// <summary>
        /// returns the block-width of the called Map
        /// </summary>
        public int Width
        {
            get { return _Blocks.GetLength(1); }
        }

        /// <summary>
        /// returns the block-height of the called Map
        /// </summary>
        public int Height
        {
            get { return _Blocks.GetLength(0); }
        }

        public Block StartBlock
        {
            get { return _startBlock; }
            set { _startBlock = value; }
        }

        public Block EndBlock
        {
            get { return _endBlock; }
            set { _endBlock = value; }
        }

        public List<Vector2> DefaultPath
        {
            get {
                // Returns a new list each time, so a caller can change what it gets without
                // affecting the map. The setter copies its input and stores an empty list when
                // given null.
                return new List<Vector2>(_defaultPath);
            }
            set {
                _defaultPath = new List<Vector2>();

                if (value != null)
                {
                    foreach (Vector2 v in value)
                    {
                        _defaultPath.Add(v);
                    }
                }
            }
        }

        public List<Vector2> FlyingPath
        {
            get
            {
                return new List<Vector2>(_flyingPath);
            }
            set
            {
                _flyingPath = new List<Vector2>();

                if (value != null)
                {
                    foreach (Vector2 v in value)
                    {
                        _flyingPath.Add(v);
                    }
                }
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public string Path
        {
            get { return _path; }
            set { _path = value; }
        }

        /// <summary>
        /// Builds a texture the size of the whole grid by copying each tile texture's pixels into
        /// its cell. The target rectangle uses the tile texture's own width and height. The caller
        /// owns the returned texture; MapSelectionScreen disposes it after drawing.
        /// </summary>
        public Texture2D DrawToTexture(GraphicsDevice device)
        {
            Texture2D t = new Texture2D(device, Width * Block.BlockWidth, Height * Block.BlockHeight);

            for (int x = 0; x < Width; x++)
            {
                for (int y = 0; y < Height; y++)
                {
                    Block block = GetBlock(x, y);
                    Texture2D texture = WorldTextures[block.TileID];
                    Color[] cs = new Color[texture.Height * texture.Width];
                    texture.GetData<Color>(cs);

                    t.SetData<Color>(0, new Rectangle(x * Block.BlockWidth, y * Block.BlockHeight, texture.Width, texture.Height), cs, 0, cs.Length);
                }
            }

            return t;
        }

        public int StartMoney
        {
            get { return _startMoney; }
            set { _startMoney = value; }
        }

        public PokeData.WavesDS WaveData
        {
            get { return _waveData; }
            set { _waveData = value; }
        }

        public PokeData.TilesetDS TilesetData
        {
            get { return _tilesetData; }
            set { _tilesetData = value; }
        }
    }
}
