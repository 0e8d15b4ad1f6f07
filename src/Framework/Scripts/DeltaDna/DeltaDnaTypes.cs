// Analytics vocabulary: screens, events and FTUE landmarks sent to deltaDNA.
public static class DeltaDnaTypes
{
    public enum Screens
    {
        Map,
        Match,
        EnergyShop,
        EnergyShop_Match,
        CoinsShop,
        CoinsShop_Match,
        LikesShop,
        MediaAction,
        Personalization,
        Ranking,
        Statistics
    }

    public enum Events
    {
        missionStarted,
        missionCompleted,
        missionFailed,
        missionAbandoned,
        missionReward,
        jugada,
        repetir_jugada,
        energyPlay,
        energyMap,
        buy,
        transaction,
        customADSuccess,
        customADInterrupt,
        customADFail,
        unlock_season,
        recompensa_rango,
        equipar,
        desequipar
    }

    // In the order a new player reaches them.
    public enum FtueLandmarks
    {
        Start_Loading_1,
        Tutorial_ShootLeft_Start,
        Tutorial_ShootLeft_End,
        Level_End_1,
        Start_Loading_2,
        Tutorial_ShootRight_Start,
        Tutorial_ShootRight_End,
        Level_End_2,
        Start_Loading_3,
        Tutorial_ShortPass_Start_1,
        Tutorial_ShortPass_End_1,
        Level_End_3,
        Tutorial_ShortPass_Start_2,
        Tutorial_ShortPass_End_2,
        Level_End_4,
        Show_Hero,
        Tutorial_HeadPass_Start,
        Tutorial_HeadPass_End,
        Level_End_5,
        Tutorial_Curved_Start,
        Tutorial_Curved_End
    }

    public class ChallengeCompletionData
    {
        public bool newStar1;
        public bool newStar2;
        public bool newStar3;
        public bool alreadyCompleted1;
        public bool alreadyCompleted2;
        public bool alreadyCompleted3;
    }

    public class JugadaParametersData
    {
        public int playSequence;
        public string playName;
        public int playRetry;
        public string playOutcome;
    }
}
