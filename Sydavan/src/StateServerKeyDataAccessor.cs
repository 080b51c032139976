namespace Sydavan
{
namespace Client
{
using System.Web;
using System.Security.Permissions;

	/// <summary>
	///   Serves as base class for key-based data accessors
	/// </summary>
	internal class StateServerKeyDataAccessor : DataAccessor
	{
        internal StateServerKeyDataAccessor (StateServerKey key, bool lockWhenReading)
             : base ((Key) key, lockWhenReading)
		{
        }

	} // class StateServerKeyDataAccessor
}
}
