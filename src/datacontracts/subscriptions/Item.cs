/*
 * Data contract for a product item grouping its strategy versions, directory, status text,
 * association and trial end.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BribeRo.datacontracts.subscriptions
{
    [DataContract]
    public class Item
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public List<Strategy> Versions { get { return m_Versions; } set { m_Versions = value; } }
        /// <summary>
        /// Starts as an empty list, so Versions is non-null unless a caller sets null.
        /// </summary>
        private List<Strategy> m_Versions = new List<Strategy>();
        [DataMember]
        public string Directory { get; set; }
        [DataMember]
        public string Status { get; set; }
        [DataMember]
        public AssociationType Association { get; set; }

        [DataMember]
        public DateTime TrialFinalization { get; set; }

    }

}
