/*
 * Pairs a property with a cell index, and gives back that index only when asked about the same
 * property reference.
 */
using Torretia.Torrerix.Base;
using Dionex.Chromeleon.Symbols;

namespace Torretia.Decade_Driver
{
    public struct CellProperty
    {
        private IProperty property;
        private int cellInd;

        public IProperty Property
        {
            get { return property; }
            set { property = value; }
        }
        public int CellInd
        {
            get { return cellInd; }
            set { cellInd = value; }
        }
        public CellProperty(IProperty property, int cellInd)
        {
            this.property = property;
            this.cellInd = cellInd;
        }
        /// <summary>
        /// If the struct is built as (p, 3), GetCellIndex(p) returns 3, and GetCellIndex(q) returns
        /// -1 for any other reference q.
        /// </summary>
        public int GetCellIndex(IProperty property)
        {
            if (this.property != property)
                return -1;
            else
                return cellInd;
        }
    }
}
