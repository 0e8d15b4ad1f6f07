/*
 * Groups shared enums as nested types. The MonoBehaviour has no fields or methods, so referring to
 * these enums is all that uses it.
 */
using UnityEngine;

public class SCTypes : MonoBehaviour
{
    /// <summary>
    /// Members take values from 0 upward in declaration order, and Unity stores enum fields as
    /// those numbers. Inserting or reordering members therefore shifts values already saved in
    /// assets and scenes.
    /// </summary>
    public enum AgentRol
    {
        LI,
        CI,
        CD,
        LD,
        MCI,
        MCD,
        MP,
        EI,
        ED,
        DC,
        UNDEFINED
    }

    public enum AgentType
    {
        Atacante,
        Defensa
    }

    public enum AutoplayType
    {
        Standard,
        FreeKick,
        Corner,
        Fail
    }

    public enum MiniGameTypes
    {
        FIGHT,
        GOALKEEPER,
        SPEED
    }

    /// <summary>
    /// VOID is member 0, so it is what default(SequencePresets) and a new field yield.
    /// </summary>
    public enum SequencePresets
    {
        VOID,
        STANDARD,
        CONTRA,
        POSESION,
        DIRECT,
        CORNER,
        PENALTY,
        FREECKICK_AREA_FRONT,
        FREECKICK_AREA_CORNER,
        FREECKICK_AREA_SIDE
    }

    public enum SequenceType
    {
        Attack,
        Corner,
        Counter,
        DirectFootball,
        FreeKick,
        Penalty,
        Possession,
        Shoot,
        Training,
        Divided,
        DividedFail,
        FightMinigame,
        GoalkeeperMinigame,
    }

    public enum TipoEquipacion
    {
        Lisa,
        RayasVerticales,
        LineaDiagonal,
        LineaCentralVertical,
        LineasHorizontales,
        LineaCentralHorizontal,
        LisaMangasDistintas,
        Cuadros,
        Entrenamiento
    }

    /// <summary>
    /// NADA is the last member here, not the default; the default value 0 is BARRERA.
    /// </summary>
    public enum TrainingElement
    {
        BARRERA,
        BARRERA_LARGA,
        BARRERA_DERRIBABLE,
        DIANA,
        PARED_A,
        PARED_B,
        PARED_C,
        RAIL,
        ARO,
        INICIO,
        TARGET,
        PARED_MOVIL,
        RUEDA,
        CAJA,
        FLAG,
        NADA
    }

    public enum TrainingType
    {
        Potencia,
        Tecnica,
        TirosLibres,
        Lucha,
        Velocidad
    }
}
