/*
 * Holds one creep's stats, movement state and path, and raises OnCreepDeath when its HP is set to
 * zero or less. Stats come either from a row of Globals.waveDS.Creeps looked up by id or from
 * explicit constructor values. Every constructor goes through assignData, which also sets MaxHP
 * equal to the starting HP. Speed is derived on each read from the stun and slow flags, and Center
 * offsets Position by half a block.
 */
using System.Data;
using System.Linq;
using Microsoft.Xna.Framework;

namespace PokeTD
{
    //Events, die von Creeps für andere Objekte ausgelöst werden können implementieren, hauptsächlich für den Tod eines Creeps
    public delegate void CreepEventHandler(object Sender, CreepEventArgs e);

    public class Creep
    {
        public event CreepEventHandler OnCreepDeath;
        public event CreepEventHandler OnCreepSave;

        //Variablen
        private string _Name;
        private string _ImgPath;
        private int _HP;
        private int _MaxHP = 0; //Alle Creeps bekommen ein zusätzliches Property "MaxHP", das ihr Maximalleben (und somit Startleben) beinhaltet.
        private int _DefPhys;
        private int _DefSpez;
        private int _Speed;
        private bool _isFlying;
        private Typ _Typ1;
        private Typ _Typ2;
        private bool _isSpawned = false; //Ist false, solange der Creep neu erstellt, aber noch nicht auf dem Spielfeld platziert wurde
        private Vector2 _Position = new Vector2(0, 0);
        private bool _isDead = false;
        private bool _isStunned = false;
        private bool _isSlowed = false;
        private int _moneyPerKill;
        private Direction _Direction;

        /// <summary>
        /// Waypoints the creep follows; the setter stores a copy, while the getter hands out the
        /// stored list itself.
        /// </summary>
        private System.Collections.Generic.List<Vector2> _path;

        //Legt fest, wie oft der Creep in einer Welle nacheinander generiert werden soll
        private int _SpawnCount;

        //Legt fest, mit welchem Creeptyp der Creep in einer Welle nacheinander gespawnt werden soll (Grundeinstellung 0, wenn hier keine andere ID eingetragen wird)
        private int _SpawnID;

        //Legt Animation des Creeps fest, wenn dieser sich bewegt
        private float _animationcounter;

        //Properties

        public string Name
        {
            get { return _Name; }
        }
        public string ImgPath
        {
            get { return _ImgPath; }
            set { _ImgPath = value; }
        }
        /// <summary>
        /// Any value at or below zero clamps HP to 0, marks the creep dead and raises OnCreepDeath
        /// without a null check, so a handler must be attached first; each further such assignment
        /// raises the event again.
        /// </summary>
        public int HP { get { return _HP; } set { if (value <= 0) { _HP = 0; isDead = true; OnCreepDeath(this, new CreepEventArgs()); } else { _HP = value; } } }
        public int MaxHP { get { return _MaxHP; } }
        public int DefPhys { get { return _DefPhys; } }
        public int DefSpez { get { return _DefSpez; } }
        public int Speed
        {
            // Stun takes priority over slow; slowing halves with integer division, so a base speed
            // of 5 gives 2.
            get
            {
                if (isStunned) { return 0; }
                else if (isSlowed) { return _Speed/2; }
                else { return _Speed; }
            }
        }
        public bool isFlying { get { return _isFlying; } }
        public Typ Typ1 { get { return _Typ1; } }
        public Typ Typ2 { get { return _Typ2; } }
        public bool isSpawned { get { return _isSpawned; } set { _isSpawned = value; } }
        public Vector2 Position { get { return _Position; } set { _Position = value; } }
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
        /// <summary>
        /// With 32-pixel blocks this adds (16, 16), the middle of the block whose top-left corner
        /// is Position.
        /// </summary>
        public Vector2 Center { get { return Position + new Vector2(Block.BlockWidth/2, Block.BlockHeight/2); } }
        public bool isDead { get { return _isDead; } set { _isDead = value; } }
        public bool isStunned { get { return _isStunned; } set { _isStunned = value; } }
        public bool isSlowed { get { return _isSlowed; } set { _isSlowed = value; } }
        public Direction Direction { get { return _Direction; } set { _Direction = value; } }
        public System.Collections.Generic.List<Vector2> Path
        {
            get { return _path; }
            set
            {
                // Builds a fresh list so later edits to the caller's list do not change this
                // creep's path.
                _path = new System.Collections.Generic.List<Vector2>();
                foreach (Vector2 v in value) { _path.Add(v); }
            }
        }
        public int SpawnCount
        {
            get { return _SpawnCount; }
            set { _SpawnCount = value; }
        }
        public int SpawnID
        {
            get { return _SpawnID; }
            set { _SpawnID = value; }
        }
        public int MoneyPerKill{get{return _moneyPerKill;} set{_moneyPerKill = value;}}

        public float AnimationCounter
        {
            get { return _animationcounter; }
            set { _animationcounter = value; }
        }

        
        //Verschiedene Konstruktoren, damit man nicht immer alle Daten übergeben muss.
        public Creep(int CID)
        {
            // First throws if no creep row has this id; the row's columns are cast straight to the
            // expected types, and spawn count and spawn id are set to 0.
            var CreepRow = Globals.waveDS.Creeps.Where(s => s.id == CID).First();
            this.assignData((string)CreepRow["CreepName"], (string)CreepRow["ImgPath"], (int)CreepRow["HP"], (int)CreepRow["PhysVert"], (int)CreepRow["SpVert"], (int)CreepRow["MovementSpeed"], (bool)CreepRow["flying"], (Typ)CreepRow["type1"], (Typ)CreepRow["type2"], 0, 0, (int)CreepRow["MoneyPerKill"]);
        }


        /// <summary>
        /// Leaves SpawnCount and SpawnID at 0.
        /// </summary>
        public Creep(string Name, string ImgPath, int HP, int DefPhys, int DefSpez, int Speed, bool Flying, Typ Typ1, Typ Typ2, int mpk)
        {
            assignData(Name, ImgPath, HP, DefPhys, DefSpez, Speed, Flying, Typ1, Typ2, 0, 0, mpk);
        }

        public Creep(string Name, string ImgPath, int HP, int DefPhys, int DefSpez, int Speed, bool Flying, Typ Typ1, Typ Typ2, int SpawnCount, int SpawnID, int mpk)
        {
            assignData(Name, ImgPath, HP, DefPhys, DefSpez, Speed, Flying, Typ1, Typ2, SpawnCount, SpawnID, mpk);
        }

        /// <summary>
        /// Writes HP to the field rather than the property, so no death event fires even for a
        /// starting HP of 0.
        /// </summary>
        private void assignData(string Name, string ImgPath, int HP, int DefPhys, int DefSpez, int Speed, bool Flying, Typ Typ1, Typ Typ2, int SpawnCount, int SpawnID, int mpk)
        {
            this._Name = Name;
            this._ImgPath = ImgPath;
            this._HP = HP;
            this._MaxHP = HP;
            this._DefPhys = DefPhys;
            this._DefSpez = DefSpez;
            this._Speed = Speed;
            this._isFlying = Flying;
            this._Typ1 = Typ1;
            this._Typ2 = Typ2;
            this._SpawnCount = SpawnCount;
            this._SpawnID = SpawnID;
            this._moneyPerKill = mpk;
        }
    }
}
