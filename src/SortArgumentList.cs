/*
 * Holds one sort setting, made of a column, an order, a data type, an XPath and a related entity,
 * each a plain string with no default or check. The Get methods return the same fields the
 * properties expose, and GetSortColumn and GetColumnName both return the sort column.
 */
namespace Welbeza.Solutions.Facade.DAMFacade
{
    public class SortArgumentList
    {
        private string m_SortColumn;
        private string m_SortOrder;
        private string m_SortDataType;
        private string m_Xpath;
        /// <summary>
        /// Every backing field stays null until its property is set.
        /// </summary>
        private string m_RelatedEntiry;
        public string SortColumn
        {
            get
            {
                return m_SortColumn;
            }
            set
            {
                m_SortColumn = value;
            }
        }
        public string SortOrder
        {
            get
            {
                return m_SortOrder;
            }
            set
            {
                m_SortOrder = value;
            }
        }
        public string SortDataType
        {
            get
            {
                return m_SortDataType;
            }
            set
            {
                m_SortDataType = value;
            }
        }

        public string Xpath
        {
            get
            {
                return m_Xpath;
            }
            set
            {
                m_Xpath = value;
            }
        }

        public string RelatedEntiry
        {
            get
            {
                return m_RelatedEntiry;
            }
            set
            {
                m_RelatedEntiry = value;
            }
        }

        public string GetSortColumn()
        {
            return m_SortColumn;
        }

        public string GetSortOrder()
        {
            return m_SortOrder;
        }

        public string GetSortDataType()
        {
            return m_SortDataType;
        }

        /// <summary>
        /// Returns the value stored through RelatedEntiry.
        /// </summary>
        public string GetRelatedEntityName()
        {
            return m_RelatedEntiry;
        }

        /// <summary>
        /// Reads the same field as SortColumn, so setting SortColumn changes this result too.
        /// </summary>
        public string GetColumnName()
        {
            return m_SortColumn;
        }
    }
}
