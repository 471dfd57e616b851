/*
 * Adds binary-implementation fields to a component record: the assembly id, the implementation
 * type name and worker compatibility. Each property reads and writes its column through the
 * inherited Adapter, in the PLSLBinaryComponentClassBase table named by BinaryComponentRepository.
 */
namespace Valnonex.ServiceRepository.BizLogic.Persistence
{
    public class BinaryComponentRecord : ComponentRecord
    {
        public virtual System.Guid ImplementationAssemblyId
        {
            get
            {
                return this.Adapter.GetValue<System.Guid>(BinaryComponentRepository.PLSLBinaryComponentClassBase, "Assembly");
            }
            set
            {
                this.Adapter.SetValue(BinaryComponentRepository.PLSLBinaryComponentClassBase, "Assembly", value);
            }
        }


        public virtual string ImplementationType
        {
            get
            {
                return this.Adapter.GetValue<string>(BinaryComponentRepository.PLSLBinaryComponentClassBase, "Type");
            }
            set
            {
                this.Adapter.SetValue(BinaryComponentRepository.PLSLBinaryComponentClassBase, "Type", value);
            }
        }


        /// <summary>
        /// The value is stored as an int. The getter returns true only for exactly 1, and the
        /// setter writes 1 or 0, so any other stored number, such as 2, reads as false.
        /// </summary>
        public virtual bool WorkerCompatible
        {
            get
            {
                return this.Adapter.GetValue<int>(BinaryComponentRepository.PLSLBinaryComponentClassBase, "WorkerCompatible") == 1;
            }
            set
            {
                this.Adapter.SetValue<int>(BinaryComponentRepository.PLSLBinaryComponentClassBase, "WorkerCompatible", (value ? 1 : 0));
            }
        }
    }
}
