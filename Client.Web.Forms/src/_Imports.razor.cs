/*
 * Empty class whose single Execute method does nothing.
 */
namespace Client.Web.Forms;

public class _Imports
{
    protected void Execute()
    {
    }
}
