/*
 * Gives the _Imports partial class an Execute method that does nothing.
 */
namespace Client.Web.Component.Shared;
public partial class _Imports
{
    protected void Execute()
    {
        
    }

}
