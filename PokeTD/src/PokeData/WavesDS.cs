/*
 * The game content of a map: its towers, its creeps and its waves. A map file holds it as the XML
 * of this dataset. Ids of towers and creeps index the content files (tower0, creep0, ...), type
 * columns the Typ enum (-1: none).
 */
using System;
using System.Data;

namespace PokeData
{
    /// <summary>
    /// Each table is a typed DataTable whose NewRowFromBuilder makes its own row class, so rows
    /// created by reading XML or by NewRow come back as those classes. Row properties cast the
    /// untyped column value, while Tower reads columns that have no property, such as AttackMin or
    /// EffectName, through the indexer with casts of its own.
    /// </summary>
    public class WavesDS : DataSet
    {
        public WavesDS()
        {
            // The dataset, table and column names must match the element names in the map file's
            // XML for its data to land in these columns.
            DataSetName = "WavesDS";
            Tables.Add(new TowersDataTable());
            Tables.Add(new CreepsDataTable());
            Tables.Add(new WavesDataTable());
        }

        // The tables are looked up each time, so that a copy of the dataset answers with its own.
        public TowersDataTable Towers
        {
            get { return (TowersDataTable)Tables["Towers"]; }
        }

        public CreepsDataTable Creeps
        {
            get { return (CreepsDataTable)Tables["Creeps"]; }
        }

        public WavesDataTable Waves
        {
            get { return (WavesDataTable)Tables["Waves"]; }
        }

        public class TowersDataTable : TypedTableBase<TowersRow>
        {
            public TowersDataTable()
            {
                TableName = "Towers";
                // Tower takes the first row whose id matches, so a duplicate id is never reached
                // and a missing one makes the Tower constructor throw.
                Columns.Add("id", typeof(int));
                Columns.Add("Name", typeof(string));
                Columns.Add("isbase", typeof(bool));
                Columns.Add("Cost", typeof(int));
                // Tower compares this with the distance in map pixels between the centre of its
                // tile and the creep's centre.
                Columns.Add("Range", typeof(double));
                Columns.Add("UpgradeTo", typeof(int)); // -1: none
                Columns.Add("Type1", typeof(int));
                Columns.Add("Type2", typeof(int));
                // Tower reads the air column for a flying creep and the ground column otherwise,
                // and targets only creeps whose column is true.
                Columns.Add("CanAttackAir", typeof(bool));
                Columns.Add("CanAttackGround", typeof(bool));
                // Damage is drawn from AttackMin to AttackMax inclusive: 5 and 8 give 5, 6, 7 or
                // 8.
                Columns.Add("AttackMin", typeof(int));
                Columns.Add("AttackMax", typeof(int));
                // Tower fires when its timer reaches 1 / AttackSpeed, so 2 means a shot every 0.5
                // s.
                Columns.Add("AttackSpeed", typeof(double)); // attacks a second
                Columns.Add("EffectName", typeof(string)); // none, creep.stun, creep.slow, creep.burn
                // Tower compares Random.Next(100) with this, so 25 gives a 25 percent chance and 0
                // never applies the effect.
                Columns.Add("EffectProbability", typeof(int)); // percent
            }

            /// <summary>
            /// Called by the DataTable whenever it builds a row, so every row of this table is a
            /// TowersRow.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TowersRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(TowersRow);
            }
        }

        /// <summary>
        /// A column holding no value is DBNull, and the casts in these getters then throw
        /// InvalidCastException.
        /// </summary>
        public class TowersRow : DataRow
        {
            internal TowersRow(DataRowBuilder builder) : base(builder) { }

            public int id { get { return (int)this["id"]; } }
            public string Name { get { return (string)this["Name"]; } }
            public bool isbase { get { return (bool)this["isbase"]; } }
            public int Cost { get { return (int)this["Cost"]; } }
            public double Range { get { return (double)this["Range"]; } }
        }

        public class CreepsDataTable : TypedTableBase<CreepsRow>
        {
            public CreepsDataTable()
            {
                TableName = "Creeps";
                Columns.Add("id", typeof(int));
                Columns.Add("CreepName", typeof(string));
                Columns.Add("ImgPath", typeof(string));
                Columns.Add("HP", typeof(int));
                Columns.Add("PhysVert", typeof(int));
                Columns.Add("SpVert", typeof(int));
                Columns.Add("MovementSpeed", typeof(int)); // tenths of a pixel an update
                Columns.Add("flying", typeof(bool));
                Columns.Add("type1", typeof(int));
                Columns.Add("type2", typeof(int));
                Columns.Add("MoneyPerKill", typeof(int));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CreepsRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(CreepsRow);
            }
        }

        /// <summary>
        /// Only id has a property; the other creep columns are reached through the row's indexer.
        /// </summary>
        public class CreepsRow : DataRow
        {
            internal CreepsRow(DataRowBuilder builder) : base(builder) { }

            public int id { get { return (int)this["id"]; } }
        }

        /// <summary>
        /// One row a wave: SecondsToNextWave is the countdown that runs before the wave starts,
        /// SpawnTime the seconds between two of its creeps.
        /// </summary>
        public class WavesDataTable : TypedTableBase<WavesRow>
        {
            public WavesDataTable()
            {
                TableName = "Waves";
                Columns.Add("id", typeof(int));
                Columns.Add("Name", typeof(string));
                Columns.Add("CreepType", typeof(int));
                Columns.Add("CreepCount", typeof(int));
                Columns.Add("SecondsToNextWave", typeof(int));
                // A double, so creeps can spawn a fraction of a second apart, such as 0.5.
                Columns.Add("SpawnTime", typeof(double));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new WavesRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(WavesRow);
            }
        }

        public class WavesRow : DataRow
        {
            internal WavesRow(DataRowBuilder builder) : base(builder) { }

            public int id { get { return (int)this["id"]; } }
            public string Name { get { return (string)this["Name"]; } }
            public int CreepType { get { return (int)this["CreepType"]; } }
            public int CreepCount { get { return (int)this["CreepCount"]; } }
            public int SecondsToNextWave { get { return (int)this["SecondsToNextWave"]; } }
            public double SpawnTime { get { return (double)this["SpawnTime"]; } }
        }
    }
}
