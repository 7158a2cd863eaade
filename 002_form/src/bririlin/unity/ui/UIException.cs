/*
 * An exception type that carries a set of status constants, while GetStatus always returns -1,
 * which matches none of them.
 */
using System;
namespace bririlin
{
namespace unity
{
namespace ui
{


public class UIException : Exception
{
    public UIException()
    {
    }

    public int GetStatus()
    {
        return -1;
    }

    public const int UNDEFINED = 0;

    public const int ILLEGAL_STATE = 1;

    public const int NO_RESOURCES = 2;

    public const int BUSY_RESOURCE = 3;

    public const int UNSUPPORTED_FORMAT = 4;
}


}
}
}
