namespace Solvenex
{
    /// <summary>
    /// The kind of an ObEvent, set by the Subject that sends it. EnemyKilledSub sends every kill as
    /// MonsterKilled; its observers read it also as EnemyKilled, MONSTER_DEAD and Upgate, which are
    /// the same value.
    /// </summary>
    public enum ObEventType
    {
        BeforeStageChange,
        BossKilled,
        CharacterAttack,
        CharacterBeAttackedAfter,
        CharacterBeAttacked,
        CharacterDead,
        CharacterDoActionEnd,
        EffectiveStageChange,
        EffectiveStageLoaded,
        MonsterKilled,
        GameLanguageChange,
        GameRoundUp,
        ButtomIsPressed,
        ButtomReleased,
        ButtomWasPressed,
        MonsterBeAttackedBefore,
        NewStageChanged,
        PassivePropsTrigger,
        PickUpMoney,
        StageChanged,
        Boss_1_Dead,

        EnemyKilled = MonsterKilled,
        MONSTER_DEAD = MonsterKilled,
        Upgate = MonsterKilled,
    }
}
