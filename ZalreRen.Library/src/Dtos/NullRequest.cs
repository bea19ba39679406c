/*
 * An empty type that serializes to an empty JSON object {}.
 */
namespace ZalreRen.Library.Dtos
{
    public class NullRequest
    {
    }
}
