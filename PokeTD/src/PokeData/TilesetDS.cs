/*
 * The tileset of a map: one row a tile picture, telling whether creeps can walk on it. A map file
 * holds it as the XML of this dataset.
 */
using System;
using System.Data;

namespace PokeData
{
    public class TilesetDS : DataSet
    {
        public TilesetDS()
        {
            DataSetName = "TilesetDS";
            Tables.Add(new TileDataTable());
        }

        // Looked up each time, so that a copy of the dataset answers with its own table.
        public TileDataTable Tile
        {
            get { return (TileDataTable)Tables["Tile"]; }
        }

        public class TileDataTable : TypedTableBase<TileRow>
        {
            public TileDataTable()
            {
                TableName = "Tile";
                Columns.Add("id", typeof(int));
                Columns.Add("isWalkable", typeof(bool));
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new TileRow(builder);
            }

            protected override Type GetRowType()
            {
                return typeof(TileRow);
            }
        }

        public class TileRow : DataRow
        {
            internal TileRow(DataRowBuilder builder) : base(builder) { }

            public int id
            {
                get { return (int)this["id"]; }
            }

            public bool isWalkable
            {
                get { return (bool)this["isWalkable"]; }
            }
        }
    }
}
