/*
 * Records that a named user triggered one EnumLogType event.
 */
namespace Renvevo.Client.Domain.Logs
{
    public interface IJyLogService
    {
        void Operate(string userName, EnumLogType logType);
    }
}
