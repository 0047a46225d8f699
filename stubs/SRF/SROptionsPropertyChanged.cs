// Stand-in for SRDebugger's options-changed delegate (SROptions in src raises it).
namespace SRDebugger
{
    public delegate void SROptionsPropertyChanged(object sender, string propertyName);
}
