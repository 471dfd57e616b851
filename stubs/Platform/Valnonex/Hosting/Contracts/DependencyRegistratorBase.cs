// Stand-in for the application platform: base of the module registrators, reads a module's embedded config.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Valnonex.Hosting.Contracts
{
    /// <summary>
    /// <see cref="LoadModuleConfig"/> reads the module's embedded XML resource whose name ends with
    /// the given name. Elements:
    /// <c>&lt;register service="Type, Assembly" type="Type, Assembly" name="" singleton="true" /&gt;</c>
    /// and <c>&lt;behavior type="Type, Assembly" key="SchemaTypeName" /&gt;</c>; the behaviour is built
    /// by the resolver on first use and handed to the registered entity behaviour provider.
    /// </summary>
    public abstract class DependencyRegistratorBase
    {
        protected void LoadModuleConfig(IDependencyContainer container, string resourceName)
        {
            Assembly assembly = GetType().Assembly;
            string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(resourceName, StringComparison.OrdinalIgnoreCase));
            if (name == null)
                throw new FileNotFoundException("Module configuration resource not found in " + assembly.GetName().Name, resourceName);
            XDocument doc;
            using (Stream stream = assembly.GetManifestResourceStream(name))
                doc = XDocument.Load(stream);
            var resolver = (IDependencyResolver)container;
            foreach (XElement element in doc.Root.Elements())
            {
                Type type = ResolveType(assembly, (string)element.Attribute("type"));
                switch (element.Name.LocalName)
                {
                    case "register":
                        Type service = ResolveType(assembly, (string)element.Attribute("service")) ?? type;
                        container.RegisterType(service, type, (string)element.Attribute("name"),
                            (bool?)element.Attribute("singleton") ?? false, (bool?)element.Attribute("overwrite") ?? true);
                        break;
                    case "behavior":
                        // built on first use, so a behaviour may depend on services of modules registered later
                        object behavior = new Lazy<object>(() => resolver.Activate(type));
                        object provider = resolver.Get(Type.GetType("Valnonex.Persistence.Contracts.IEntityBehaviorProvider", true));
                        provider.GetType().GetMethod("Register", new[] { typeof(object), typeof(string) })
                            .Invoke(provider, new[] { behavior, (string)element.Attribute("key") });
                        break;
                    default:
                        throw new InvalidDataException("Unknown module configuration element " + element.Name);
                }
            }
        }

        private static Type ResolveType(Assembly assembly, string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            return assembly.GetType(name) ?? Type.GetType(name, true);
        }
    }
}
