/*
 * Data contract for a status message with an ID, label, content and display time.
 */
namespace BribeRo.datacontracts.subscriptions
{
    using System.Runtime.Serialization;

	[DataContract]
    public class Status
    {
        [DataMember]
        public int ID { get; set; }
        [DataMember]
        public string Label { get; set; }
        [DataMember]
        public string Content { get; set; }
        [DataMember]
        public int DisplayTime { get;set;}
    }
}
