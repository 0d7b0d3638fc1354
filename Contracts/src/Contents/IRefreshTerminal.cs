/*
 * One parameterless Refresh call, exposed under the IRefreshTerminal name.
 */
namespace Contracts.Contents
{
    public interface IRefreshTerminal
    {
        void Refresh();
    }
}
