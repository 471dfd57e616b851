/*
 * Wraps a database record behind an IDbRecordAdapter that is attached once, after construction,
 * and then supplies the id, updates, deletes and localization lookups. SetAdapter loads the
 * adapter, runs the OnAdapterSet hook for subclasses and then invokes the optional callback given
 * to the constructor. Every persistence call made before an adapter is attached fails with
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using Valnonex.Persistence.Contracts;
using Valnonex.ServiceRepository.BizLogic.Components;
using Valnonex.ServiceRepository.Contracts.DataContracts;
using Valnonex.ServiceRepository.Contracts.Queryable;

namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    /// <summary>
    /// Record of TN_SERVICE_OBJECT 
    /// </summary>
    /// <remarks>Do not regard this as a ServiceObject</remarks>
    public class ObjectRecord : Entity
    {
        /// <summary>
        /// Before an adapter is attached the id lives in the base entity; afterwards it comes from
        /// the adapter's record and the setter has no effect.
        /// </summary>
        public override Guid Id
        {
            get { return Adapter == null ? base.Id : Adapter.GetId(); }
            set
            {
                // The assignment is ignored silently once an adapter exists or when IsTransient()
                // reports false, so an id chosen here must be set before SetAdapter.
                if (IsTransient() && Adapter == null)
                    base.Id = value;
            }
        }

        protected IDbRecordAdapter Adapter { get; set; }

        /// <summary>
        /// Called dynamically with this record as its only argument after loading; it must be
        /// invocable that way, such as a delegate taking an ObjectRecord, or the dynamic call fails
        /// at run time.
        /// </summary>
        public object OnAdapterConnected { get; set; }

        public ObjectRecord(object onAdapterConnected = null)
        {
            OnAdapterConnected = onAdapterConnected;
        }

        protected virtual void OnAdapterSet() { }

        public virtual void SetAdapter(IDbRecordAdapter adapter, bool getAllLocalization = false)
        {
            // Only the first adapter is accepted; later calls, including ones passing null, return
            // without doing anything.
            if (Adapter == null)
            {
                if (adapter == null)
                    throw new ArgumentNullException("adapter");
                Adapter = adapter;
                // Load runs before the hook and the callback so both see the record's data.
                Adapter.Load(getAllLocalization);

                OnAdapterSet();

                if (OnAdapterConnected != null)
                    ((dynamic)OnAdapterConnected)((dynamic)this);
            }
        }

        /// <summary>
        /// Reflects all changed values to the backing persistence
        /// </summary>
        /// <remarks>All changed values will only be written up to you to call this method or not</remarks>
        public virtual void Update()
        {
            CheckAdapterIsSet();
            Adapter.Update();
        }

        /// <summary>
        /// Delete this record from the backing persistence
        /// </summary>
        public virtual void Delete()
        {
            CheckAdapterIsSet();
            Adapter.Delete();
        }

        public override string ToString()
        {
            return this.PropertiesToString();
        }

        public IEnumerable<ResourceLocalization<T>> GetLocalizations<T>(string table) where T : class, new()
        {
            CheckAdapterIsSet();
            return Adapter.GetLocalizations<T>(table);
        }

        public IEnumerable<ResourceLocalization<T>> GetFragmentLocalizations<T>(string svcWorkflowPickupVisualizationStep, Guid id) where T : class, new()
        {
            CheckAdapterIsSet();
            return Adapter.GetFragmentLocalizations<T>(svcWorkflowPickupVisualizationStep, id);
        }

        private void CheckAdapterIsSet()
        {
            if (Adapter == null)
            {
                throw new InvalidOperationException("Adapter is not set");
            }
        }
    }
}
