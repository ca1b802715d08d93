/*
 * The members are plain enum values numbered from zero in order, but string lookups see only their
 * names, so renaming one changes the clip it maps to.
 */
namespace Solvenex
{
    /// <summary>
    /// Sound and music names: AudioMgr looks clips up by ToString(), and BGM strings are parsed
    /// back with Enum.Parse.
    /// </summary>
    public enum AudioCategory
    {
        flyingObject_demonBullet,
        pickup_supply,
        character_damage1,
        character_damage2,
        character_damage3,
        hit_woods_1,
        hit_woods_2,
        hit_bones_1,
        hit_bones_2,
        breaking_woods,
        breaking_woods_2,
        breaking_bones,
        breaking_bones_2,
        /// <summary>
        /// Enum.Parse is case-sensitive by default and throws on a string naming no member, so a
        /// BGM string must match one of these names exactly.
        /// </summary>
        bossBGM_nightmareGuard,
        character_run,
        evil_laugh,
        pickup_coin,
        sceneBGM_goblinTower,
        sceneBGM_courtyard,
        sceneBGM_cave,
        sceneBGM_skullDungeon,
        sceneBGM_demonCastle,
        click_button,
        change_button,
        pickup_equip,
        back_button,
        error_button,
        upgrade_button,
        demon_roar,
        pickup_item,
        start_game_button,
        explode,
        Potion_Powerful,
        OneArmBandit_active,
        OneArmBandit_good,
        OneArmBandit_bad,
        OneArmBandit_fail,
    }
}
