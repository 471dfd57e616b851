/*
 * Holds a DynamicActivityManagerFacade obtained through the Isolated wrapper and loads the given
 * XAML into it during construction. Assemblies are looked up in the bin, app and assemblies
 * folders. Helper methods store and read back a component ID as a string global variable, and add
 * arguments by generic type or by type name. Disposing the scope disposes the wrapper. If loading
 * fails in the constructor, the wrapper is disposed before the exception is rethrown.
 */
using System;
using System.IO;
using System.Reflection;
using Valnonex.Common;
using Valnonex.ServiceRepository.Contracts.DataContracts;

namespace Valnonex.ServiceRepository.BizLogic.Components.Xaml
{
    public class DynamicActivityScope : IDisposable
    {
        private bool _disposed;
        private Isolated<DynamicActivityManagerFacade> _isolated;

        /// <summary>
        /// Uses the repository's configured assemblies folder.
        /// </summary>
        public DynamicActivityScope(string xaml)
            : this(xaml, RepositorySettings.AssembliesFolder)
        {
        }

        public DynamicActivityScope(string xaml, string assembliesFolder, string appFolder = null, string binFolder = null)
            : this(xaml, assembliesFolder, appFolder, binFolder, false, null)
        {
        }

        public DynamicActivityScope(string xaml, string assembliesFolder, string appFolder, string binFolder,
                                    bool useShadowCopy, string tempFolder)
        {
            _isolated = new Isolated<DynamicActivityManagerFacade>(appFolder, binFolder, useShadowCopy);
            try
            {
                // Search order is bin, then app, then the full path of assembliesFolder.
                // Path.GetFullPath resolves a relative folder against the current directory. bin
                // and app are null when callers omit them.
                Manager.Load(new LoadRequest
                             {
                                 AssemblyStorage = new[] { binFolder, appFolder, Path.GetFullPath(assembliesFolder) },
                                 Xaml = xaml,
                             }, tempFolder);
            }
            catch
            {
                // Releases the wrapper so a failed constructor leaves nothing open. The bare throw
                // keeps the original stack trace.
                _isolated.Dispose();
                throw;
            }
        }

        public void AddComponentId(Guid id)
        {
            // GetComponentId reads the same fixed variable name, so the two must stay in step.
            this.Manager.AddGlobalVariable<string>(new AddVariableRequest()
            {
                Name = "_m42WorkflowComponentId", Default = id.ToString()
            });
        }

        public bool AddMissingInputArgument<T>(string name, ArgumentDirection direction)
        {
            // ignoreExisting is true here. The request's Default is left null.
            return this.Manager.AddInputArgument<T>(new AddVariableRequest
                                                    {
                                                        Name = name,
                                                        Direction = direction,
                                                    }, true);
        }

        public bool AddMissingInputArgument(string argumentName, ArgumentDirection direction, string typeName)
        {
            // Looks up the generic overload by its (string, ArgumentDirection) signature and then
            // closes it over the resolved type. Type.GetType needs an assembly-qualified name for
            // types outside the calling assembly and mscorlib.
            var method = this.GetType()
                             .GetMethod(nameof(this.AddMissingInputArgument), new[] { typeof(string), typeof(ArgumentDirection) });
            var aType = Type.GetType(typeName);
            method = method?.MakeGenericMethod(aType);
            if (method == null)
                return false;
            return (bool)method.Invoke(this, new object[] { argumentName, direction });
        }

        public Guid GetComponentId()
        {
            // GetGlobalVariableDefault returns null when the variable is absent or its default is
            // not a string literal. Guid.Empty is passed as the fallback value.
            return ConvertHelper.ParseGuid(this.Manager.GetGlobalVariableDefault<string>("_m42WorkflowComponentId"), Guid.Empty);
        }

        public DynamicActivityManagerFacade Manager
        {
            get { return _isolated.Value; }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// _disposed makes repeated Dispose calls do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _isolated.Dispose();
                }
                _disposed = true;
            }
        }

        #endregion
    }
}
