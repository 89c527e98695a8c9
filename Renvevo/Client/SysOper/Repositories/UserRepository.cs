/*
 * Declares an empty repository class with no members or behaviour.
 */
namespace Renvevo.Client.SysOper.Repositories
{
    public class UserRepository
    {
    }
}
