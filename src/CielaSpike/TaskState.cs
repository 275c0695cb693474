/*
 * Task lifecycle states, numbered 0 (Init) to 4 (Error).
 */
namespace CielaSpike
{
    public enum TaskState
    {
        Init,
        Running,
        Done,
        Cancelled,
        Error
    }
}
