/*
 * Maps a stored web service operation onto its single PLSLWebServiceOperation row, reached through
 * Operation, which is null when the record has no adapter. Each property of the fragment reads or
 * writes one column through the inherited Get and Set; on a bound row, values are converted to and
 * from the column's data type by ValueConvert.
 */
using System;
using System.Linq;
using Valnonex.Persistence.Contracts;

namespace Valnonex.Pandora.Persistence.Contracts
{
    /// <summary>Stored object of the data layer; its fragments are the rows of its classes.</summary>
    public class ServiceOperationRecord : PandoraRecord
    {
        public ServiceOperationFragment Operation => Adapter?.GetFragment<ServiceOperationFragment>();
    }

    /// <summary>Row of class PLSLWebServiceOperation.</summary>
    public class ServiceOperationFragment : PandoraFragment
    {
        public ServiceOperationFragment() : base("PLSLWebServiceOperation")
        {
        }

        public string Name
        {
            get => Get<string>("Name");
            set => Set("Name", value);
        }

        /// <summary>
        /// A non-nullable Guid, so where Get falls back to default(T) it reads as Guid.Empty.
        /// </summary>
        public Guid Service
        {
            get => Get<Guid>("Service");
            set => Set("Service", value);
        }

        public string RouteTemplate
        {
            get => Get<string>("RouteTemplate");
            set => Set("RouteTemplate", value);
        }

        public string ProxyHttpMethod
        {
            get => Get<string>("ProxyHttpMethod");
            set => Set("ProxyHttpMethod", value);
        }

        public string ProxyRouteTemplate
        {
            get => Get<string>("ProxyRouteTemplate");
            set => Set("ProxyRouteTemplate", value);
        }

        /// <summary>
        /// IsScripted and Script are independent columns; the fragment neither checks nor clears
        /// Script when the flag changes.
        /// </summary>
        public bool IsScripted
        {
            get => Get<bool>("IsScripted");
            set => Set("IsScripted", value);
        }

        public string Script
        {
            get => Get<string>("Script");
            set => Set("Script", value);
        }

        public string ReturnType
        {
            get => Get<string>("ReturnType");
            set => Set("ReturnType", value);
        }

        public bool IsArray
        {
            get => Get<bool>("IsArray");
            set => Set("IsArray", value);
        }

        public string RequestContract
        {
            get => Get<string>("RequestContract");
            set => Set("RequestContract", value);
        }

        public string ResponseContract
        {
            get => Get<string>("ResponseContract");
            set => Set("ResponseContract", value);
        }

        /// <summary>
        /// Typed as byte. Set passes the byte on unchanged, and on a bound row
        /// ValueConvert.ToColumn turns it into the column's own data type.
        /// </summary>
        public byte SupportedOperation
        {
            get => Get<byte>("SupportedOperation");
            set => Set("SupportedOperation", value);
        }
    }
}
