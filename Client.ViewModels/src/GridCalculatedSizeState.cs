/*
 * Holds an optional size that stays empty until Set is called; each later call overwrites it.
 */
using ElbeRix.Framework.Util;

namespace Client.ViewModels;

public class GridCalculatedSizeState
{
    private IMaybe<int> _size = Actually.No<int>();

    public void Set(int size)
    {
        _size = size.ToSome();
    }
    
    public IMaybe<int> Get()
    {
        return _size;
    }
}
