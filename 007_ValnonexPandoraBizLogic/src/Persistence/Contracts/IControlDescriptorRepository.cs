using System;
using System.Collections.Generic;
using System.Linq;
using Valnonex.Pandora.Contracts.ControlDescriptors;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored control descriptors (PDRControlDescriptorType) and their properties and styles.</summary>
    public interface IControlDescriptorRepository
    {
        Dictionary<Guid, ControlDescriptor> GetAllDescriptors();

        ControlDescriptorStyle[] GetControlDescriptorStyles();

        /// <summary>The property descriptors, grouped by the ID of their control descriptor.</summary>
        ILookup<Guid, ControlPropertyDescriptor> GetAllPropertyDescriptors();

        /// <summary>The names of the descriptors each descriptor inherits controls from.</summary>
        ILookup<Guid, string> GetDescriptorInheritanceMap();

        ControlPropertyInfo[] GetProperties(Guid[] controlIds);
    }
}
