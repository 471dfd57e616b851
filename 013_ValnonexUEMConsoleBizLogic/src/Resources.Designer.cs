#pragma warning disable 1591


namespace Valnonex.UEMConsole.BizLogic {
internal abstract class Resources {
    
    protected Resources() {
    }
}
}
