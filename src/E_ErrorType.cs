/*
 * ERR_NONE is 0, and ERR_CALL_FUNC_FAILED, which has no number of its own, follows as 1.
 */
namespace EvlaRel
{
    public enum E_ErrorType
    {
        ERR_NONE = 0,
        ERR_CALL_FUNC_FAILED,
    }
}
