/*
 * These are plain boolean switches that are all false by default. The change request behavior
 * passes one to FillFromTicket with every flag set except ChildActivities and ConfigurationItems.
 */
namespace Valnonex.ServiceManager.BizLogic.EntityBehaviors
{
    public class FillInfo
    {
        public bool Attachments { get; set; }

        public bool ChildActivities { get; set; }

        public bool ParentActivities { get; set; }

        public bool Assets { get; set; }

        public bool AttachedUsers { get; set; }

        public bool Services { get; set; }

        public bool Subject { get; set; }

        public bool Description { get; set; }

        public bool Initiator { get; set; }

        public bool Urgency { get; set; }

        public bool Impact { get; set; }

        public bool ConfigurationItems { get; set; }
    }
}
