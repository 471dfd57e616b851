using System;

namespace Valnonex.Pandora.Contracts.ConfigurationProject
{
    /// <summary>
    /// Rearange change history depends on their dependencies
    /// </summary>
    public interface IChangeOrderArranger
    {
        /// <summary>
        /// Sets new changes order
        /// </summary>
        /// <param name="configurationProjectId">Configuration project id</param>
        /// <param name="orderData">New Order</param>
        void SetChangesOrder(Guid configurationProjectId, ChangeOrderData[] orderData);

        /// <summary>
        /// Proceeds order, if changes became invalid fix order
        /// </summary>
        /// <param name="configurationProjectId">Configuration project id</param>
        /// <param name="preserveExportedOrder">True - does not check exported changes, False - will change order for all changes</param>
        /// <param name="saveChanges">True - automatically persist changes, False - returns changes information without saving new changes order</param>
        ChangeOrderDetails[] OrderChanges(Guid configurationProjectId, bool preserveExportedOrder, bool saveChanges);
    }
}
