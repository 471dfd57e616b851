using Valnonex.Pandora.Contracts.DataQuery.Filter;
using Newtonsoft.Json;
using System;

namespace Valnonex.Pandora.Contracts
{
    /// <summary>
    /// Suchanfrage nach Repository-Daten für UI-Auswahlwerte (Dropdown)
    /// </summary>
    public class EntityFragmentRequest
    {

        /// <summary>
        /// Die Entität auf welche zugegriffen werden soll.
        /// </summary>
        /// <value>
        /// Zeichenkette
        /// </value>
        public string EntityClass { get; set; }

        /// <summary>
        /// Filter Eigenschaft für die SortOrder Funktionalität in Liste und Entität 
        /// Filter Eigenschaft für die BaM Suche (Suchformular)
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Expression to filter against
        /// </summary>
        public DataQueryFilterExpression FilterExpression { get; set; }

        /// <summary>
        /// Nach welchem Zeichen soll gesucht werden
        /// </summary>
        /// <value>
        /// Zeichenkette
        /// </value>
        public string SearchFilter { get; set; }

        /// <summary>
        /// Subfilter für Auswahl
        /// Notation nach dem Expression Builder Konzept (zum Aufbau einer Liste)
        /// </summary>
        public string SubFilters { get; set; }

        /// <summary>
        /// Name des Repositories das genutzt werden soll.
        /// Fallback: Die DataQuery, die für die Entitätsklasse im DataViewer angezeigt wird.
        /// </summary>
        public string DataQueryName { get; set; }

        /// <summary>
        /// Artifical parameter if a autocomplete query should match against *SEARCH* or % SEARCH %
        /// </summary>
        public bool NotStrictAutocomplete { get; set; }

        /// <summary>
        /// Anzahl der Ergebnisse
        /// </summary>
        /// <value>
        /// Anzahl
        /// </value>
        public int? Top { get; set; }

        /// <summary>
        /// Stellt Id-Liste der gesuchten Datensätze bereit.
        /// </summary>
        /// <value>
        /// Liste
        /// </value>
        public Guid[] Ids { get; set; }

        /// <summary>
        /// Name der Parent-Beziehung oder beziehender Rolle in Grid und BaM
        /// </summary>
        /// <value>
        /// Zeichenkette
        /// </value>
        public string Parent { get; set; }

        /// <summary>
        /// Welche Objekte müssen vom Typ Material sein?
        /// </summary>
        /// <remarks>
        /// Falls im Typfilter keine Typen genannt werden, können alle Typen gesucht werden.
        /// Wenn hier mehrere Typen genannt werden, müssen die jeweiligen Typen im Batch mitgeliedert werden,
        /// denn der Filter wird derzeit nur batchweise angewendet.
        /// </remarks>
        public string AllowedTypes { get; set; }

        /// <summary>
        /// Bool value adding for supporting OR filter with FragmentId in LoadParent group function 
        /// </summary>
        public bool UseObjectId { get; set; }

        /// <summary>
        /// ObjectId
        /// </summary>
        public Guid? ObjectId { get; set; }

        /// <summary>
        /// FragmentId
        /// </summary>
        public Guid? FragmentId { get; set; }

        /// <summary>
        /// Relation Name
        /// </summary>
        public string RelationName { get; set; }

        /// <summary>
        /// Cartesian exclude
        /// </summary>
        public string Exclude { get; set; }

        /// <summary>
        /// Cartesian root element
        /// </summary>
        public Guid? RootElement { get; set; }

        /// <summary>
        /// Beim Cartesian Verhalten kann auf die Rootelemente im
        /// Ergebnis eingeschlossen werden.
        /// </summary>
        public bool IncludeRoot { get; set; }

        /// <summary>
        /// DisplayExpression
        /// </summary>
        public string DisplayExpression { get; set; }

        /// <summary>
        /// Archived
        /// </summary>
        public bool Archived { get; set; }
    }
}
