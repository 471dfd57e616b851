/*
 * Registers value transformers in a dependency container under the full name of the type they
 * handle, and looks them up again. A lookup tries a direct resolve by that name first, then scans
 * every registered transformer for a compatible one.
 */
using System;
using System.Linq;
using Valnonex.DWP.Workflows.Contracts;
using Valnonex.DWP.Workflows.Contracts.Transformation;
using Valnonex.Hosting.Contracts;

namespace Valnonex.DWP.Workflows.BizLogic.ValueTransformation
{
    public class ValueTransformerContainer : IValueTransformerContainer
    {
        private readonly IDependencyResolver resolver;
        private readonly IDependencyContainer container;

        public ValueTransformerContainer(IDependencyResolver resolver, IDependencyContainer container)
        {
            this.resolver = resolver;
            this.container = container;
        }

        public void Register<TClass>(Type type) where TClass : IValueTransformer
        {
            container.RegisterType<IValueTransformer, TClass>(type.FullName, false);
        }

        public bool TransformerExists(Type type, IValueType valueType = null)
        {
            return GetTransformerInternal(type, valueType) != null;
        }

        private IValueTransformer GetTransformer(Type type)
        {
            try
            {
                // Every enum type shares the single registration under System.Enum's full name.
                // Any resolve failure is swallowed and reported as null.
                return resolver.Get<IValueTransformer>(type.IsEnum ? typeof(Enum).FullName : type.FullName);
            }
            catch
            {
                return null;
            }
        }

        private IValueTransformer GetTransformerInternal(Type type, IValueType valueType)
        {
            // The fallback picks the first transformer whose TypeToTransform is assignable to the
            // requested type. When a valueType is given, the transformer's ValueType must also
            // equal that value's exact runtime type. The valueType is ignored whenever the name
            // lookup succeeds.
            return GetTransformer(type) ?? resolver.GetAll<IValueTransformer>()
                .Where(t => type.IsAssignableFrom(t.TypeToTransform))
                .FirstOrDefault(t => valueType == null || t.ValueType == valueType.GetType());
        }
    }
}
