/*
 * Data contract for one component holding name, whType and ProgId. Read-only Name and Type mirror
 * name and whType, and VersionUtils matches and maps components through these fields.
 */
namespace BribeRo.datacontracts.subscriptions
{
	using System;
	using System.Runtime.Serialization;
	
	[DataContract]
    public class Component
    {
        [DataMember]
        public string name { get; set; }
        [DataMember]
        public int whType { get; set; }
        [DataMember]
        public int ProgId { get; set; }
        public string Name
        {
            get { return this.name; }
        }
        public int Type
        {
            get { return this.whType; }
        }
    }
}
