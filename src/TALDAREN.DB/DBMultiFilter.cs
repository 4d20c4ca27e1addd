/*
 * Groups child filters under one AND or OR combination; SQLHelper.GetFilter wraps the group in
 * parentheses and recurses into each child.
 */
using System;
using System.Collections.Generic;

namespace TALDAREN.DB
{
    public class DBMultiFilter : DBFilterBase
    {
        public List<DBFilterBase> Items { get; } = new List<DBFilterBase>();
        public DBMultiFilter(FilterCombinationType type, params DBFilterBase[] items) : base()
        {
            // Copies the params array into a new list, replacing the list created by the property
            // initializer.
            Items = new List<DBFilterBase>(items) ?? throw new ArgumentNullException("items");
            CombinationType = type;
        }

        public FilterCombinationType CombinationType
        {
            get;
        }
    }
}
