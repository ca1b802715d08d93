/*
 * Steam-specific sensitive word filter that adds nothing to SensitiveWordFilterCtrl.
 */
namespace Solvenex
{
    public class SteamSensitiveFilterCtrl : SensitiveWordFilterCtrl
    {
    }
}
