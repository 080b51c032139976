// SydavanInfoViewer imports this namespace; nothing of it is called.
namespace DotNetBrowser.Helpers
{
}
