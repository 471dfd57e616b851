/*
 * Wraps a data-layer SPSObject as the base for typed configuration items. It exposes the wrapped
 * object and its ID and saves by calling Update on it. Equality and hashing follow the object's
 * ObjectID, and equality also needs the same runtime type. Nested classes hold deletion-dependency
 * metadata: a source class, a target class and attribute, and per-target-type filters.
 */
using System;
using talnerex.SPS.DataLayer;
using SPSTransaction = talnerex.SPS.DataLayer.Transaction.SPSTransaction;
using Valnonex.CUSTUtility.Core;
using talnerex.SPS.DataLayer.Transaction;

namespace ConvenienceLayerCore {
    public abstract class ConfigurationItem {
        /// <summary>
        /// Links a source class to a target class and attribute, listing each target type it
        /// applies to along with that type's filter.
        /// </summary>
        protected class __DeletionDependingType  {
            public ConfigurationItem.__DeletionDependingTypeTarget[] TargetTypes;
            public string 												      TargetClass;
            public string 												      TargetAttribute;
            public string 												      SourceClass;

            public __DeletionDependingType( ConfigurationItem.__DeletionDependingTypeTarget[] targetTypes , string targetClass , string targetAttribute , string sourceClass ) {
                TargetTypes					      = targetTypes;
                TargetClass 				      = targetClass;
                TargetAttribute 			    = targetAttribute;
                SourceClass 				      = sourceClass; }}

        protected class __DeletionDependingTypeTarget  {
            public string TargetType;
            public string Filter;

            public __DeletionDependingTypeTarget( string targetType , string filter ) {
                TargetType 					= targetType;
                Filter 						  = filter; }}

        protected SPSObject							_spsObject;
        protected string 							_displayExpression;

        public SPSObject SpsObject
        {
            get { return _spsObject; }
        }

        public Guid ObjectId
        {
            get { return _spsObject.ObjectID; }
        }

        protected ConfigurationItem() { }

        /// <summary>
        /// Derived types can override this to add work before or after the wrapped object's Update.
        /// </summary>
        public virtual void Save() {
            _spsObject.Update(); }

        /// <summary>
        /// Hash follows the wrapped object identifier, so wrappers that Equals treats as equal
        /// hash alike and share one dictionary or set entry.
        /// </summary>
        public override int GetHashCode() {
            // With no wrapped object, this falls back to the default reference-based hash.
            return _spsObject == null ? base.GetHashCode() : _spsObject.ObjectID.GetHashCode(); }

        public override bool Equals(object obj) {
            // The runtime types must match exactly, so a base instance and a subclass instance
            // wrapping the same ObjectID are not equal, even though they hash alike.
            return    obj is ConfigurationItem
                   && GetType() == obj.GetType()
                   && this._spsObject.ObjectID == (obj as ConfigurationItem)._spsObject.ObjectID; }}}
