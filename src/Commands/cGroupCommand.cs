/*
 * Holds no commands of its own; it only inherits the helper fields of cBasisClass.
 */
namespace MBSControl.Commands
{
    public class cGroupCommand : cBasisClass
    {
    }
}
