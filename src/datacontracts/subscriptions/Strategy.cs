/*
 * Data contract for one product version: identity, association, builds, expiration, status,
 * install directory and component list, plus a link back to its owning Item.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace BribeRo.datacontracts.subscriptions
{
    [DataContract]
    public class Strategy
    {
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string ItemName { get; set; }
        [DataMember]
        public AssociationType Association { get; set; }
        [DataMember]
        public DateTime TrialFinalization { get; set; }
        [DataMember]
        public List<string> Builds { get; set; }
        [DataMember]
        public DateTime Expiration { get; set; }
        [DataMember]
        public int StrategyID { get; set; }
        [DataMember]
        public int StatusID { get; set; }
        /// <summary>
        /// New versions start as Pending until a caller sets another status.
        /// </summary>
        VersionStatus _StatusValue = VersionStatus.Pending;
        [DataMember]
        public VersionStatus StatusValue { get { return _StatusValue; } set { _StatusValue = value; } }
        [DataMember]
        public string Number { get; set; }
        [DataMember]
        public string Directory { get; set; }
        /// <summary>
        /// Gives the enum member name, e.g. "PendingUserUpdate".
        /// </summary>
        public string Status
        {
            get { return this.StatusValue.ToString(); }
        }
        public string DecoratedNumber
        {
            // For Number "2.1" this yields "Version 2.1".
            get { return "Version " + Number; }
        }
        [DataMember]
        public List<Component> Components { get { return components; } set { components = value; } }
        List<Component> components = new List<Component>();
        /// <summary>
        /// Throws if Components was set to null.
        /// </summary>
        public int Count
        {
            get
            {
                return this.Components.Count;
            }
        }
        /// <summary>
        /// Reads the backing list directly; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public object GetAt(int index)
        {
            return components[index];
        }
        /// <summary>
        /// Excluded from XML serialization because Item.Versions holds this Strategy, and following
        /// the link back would loop.
        /// </summary>
        [XmlIgnore]
        public Item Item { get; set; }
    }
}
