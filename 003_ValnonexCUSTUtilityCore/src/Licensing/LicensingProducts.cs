/*
 * Describes the XML licensing file for XmlSerializer. A products root with namespace, subscription
 * and version attributes holds product elements. Each product lists items of six kinds, each
 * written as its own element carrying an ID attribute. LicensingProduct keeps all items of every
 * kind in one private HashSet. Each typed list property builds a fresh filtered copy on read and
 * adds to the set on write, so the six element lists share one store.
 */
namespace Valnonex.CUSTUtility.Core.Licensing
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Serialization;

    /// <summary>
    /// Common base for the six item kinds; the abstract class and protected constructor allow
    /// instances only through a subclass, and the subclasses differ only in their XML element name.
    /// </summary>
    public abstract class LicensingItem
    {
        protected LicensingItem()
        {
        }

        /// <summary>
        /// Widget-ID für die Lizensierungsdatei
        /// </summary>
        [XmlAttribute(AttributeName = "ID")]
        public string ID { get; set; }
    }

    [XmlRoot(ElementName = "widget")]
    public class LicensingWidget : LicensingItem
    {
        public LicensingWidget() : base()
        {
        }
    }

    [XmlRoot(ElementName = "action")]
    public class LicensingAction : LicensingItem
    {
        public LicensingAction() : base()
        {
        }
    }

    [XmlRoot(ElementName = "navigation")]
    public class LicensingNavigation : LicensingItem
    {
        public LicensingNavigation() : base()
        {
        }
    }

    [XmlRoot(ElementName = "container")]
    public class LicensingContainer : LicensingItem
    {
        public LicensingContainer() : base()
        {
        }
    }

    [XmlRoot(ElementName = "widgetview")]
    public class LicensingWidgetView : LicensingItem
    {
        public LicensingWidgetView() : base()
        {
        }
    }

    [XmlRoot(ElementName = "tabulator")]
    public class LicensingTabulator : LicensingItem
    {
        public LicensingTabulator() : base()
        {
        }
    }

    [XmlRoot(ElementName = "product")]
    public class LicensingProduct
    {
        /// <summary>
        /// None of the item classes override equality, so the set drops only repeated references to
        /// the same object; two instances with an equal ID are both kept.
        /// </summary>
        private HashSet<LicensingItem> _items = new HashSet<LicensingItem>();

        public LicensingProduct()
        {
        }

        /// <summary>
        /// Produkt für die Lizensierungsdatei
        /// </summary>
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Adds without clearing, so assigning a list to any typed property appends to the items
        /// already held; a null list changes nothing.
        /// </summary>
        private void SetItems(List<LicensingItem> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                    this._items.Add(item);
            }
        }

        [XmlElement(ElementName = "tabulator")]
        public List<LicensingTabulator> Tabulator
        {
            // Returns a new list on each read, so adding to or removing from the result leaves the
            // product unchanged; items get in only through the setter.
            get => _items.OfType<LicensingTabulator>().ToList();
            // A null value passes through as null and is ignored by SetItems.
            set => SetItems(value?.OfType<LicensingItem>().ToList());
        }

        [XmlElement(ElementName = "action")]
        public List<LicensingAction> Action
        {
            get => _items.OfType<LicensingAction>().ToList();
            set => SetItems(value?.OfType<LicensingItem>().ToList());
        }

        [XmlElement(ElementName = "widget")]
        public List<LicensingWidget> Widget
        {
            get => _items.OfType<LicensingWidget>().ToList();
            set => SetItems(value?.OfType<LicensingItem>().ToList());
        }

        [XmlElement(ElementName = "widgetview")]
        public List<LicensingWidgetView> WidgetViews
        {
            get => _items.OfType<LicensingWidgetView>().ToList();
            set => SetItems(value?.OfType<LicensingItem>().ToList());
        }

        [XmlElement(ElementName = "navigation")]
        public List<LicensingNavigation> Navigation
        {
            get => _items.OfType<LicensingNavigation>().ToList();
            set => SetItems(value?.OfType<LicensingItem>().ToList());
        }

        [XmlElement(ElementName = "container")]
        public List<LicensingContainer> Container
        {
            get => _items.OfType<LicensingContainer>().ToList();
            set => SetItems(value?.OfType<LicensingItem>().ToList());
        }
    }

    [XmlRoot(ElementName = "products")]
    public class LicensingProducts
    {
        /// <summary>
        /// XML-Namespace zur Verwendung im Dialog "Lizenzierungseigenschaften"
        /// </summary>
        [XmlAttribute(AttributeName = "xmlns")]
        public string Xmlns { get; set; }

        /// <summary>
        /// Produktname zur Verwendung im Dialog "Lizenzierungseigenschaften"
        /// </summary>
        [XmlAttribute(AttributeName = "Subscription")]
        public string Subscription { get; set; }

        /// <summary>
        /// Versionsnummer der Lizenzdatei
        /// </summary>
        [XmlAttribute(AttributeName = "Version")]
        public string Version { get; set; }

        /// <summary>
        /// Has no initializer, so it is null on a new instance.
        /// </summary>
        [XmlElement(ElementName = "product")]
        public List<LicensingProduct> Product { get; set; }
    }
}
