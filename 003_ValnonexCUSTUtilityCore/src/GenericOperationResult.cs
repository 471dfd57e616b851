namespace Valnonex.CUSTUtility.Core {
    using System;

    public class GenericOperationResult<T1> : GenericResult<T1> {
        public GenericOperation Operation { get; private set; }
        /// <summary>
        /// Every constructor records the operation alongside the inherited result state.
        /// </summary>
        public GenericOperationResult(GenericOperation operation, Exception x, string message=null) : base(x, message) { this.Operation = operation; }
        public GenericOperationResult(GenericOperation operation, T1 data, string message=null) : base(data, message) { this.Operation = operation; }
        // to provide explicit control over the `Ok` property in case of errors and partial success
        public GenericOperationResult(bool ok, GenericOperation operation, T1 data, string message = null) : base(ok, data, message) { this.Operation = operation; }
    }

}
