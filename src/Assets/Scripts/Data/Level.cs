using System;
using System.Collections.Generic;
using Telvano.SoccerCORE;
using UnityEngine;

// One level of the map (Resources "LevelNNN"): its teams, the sequences played with their JSON, the three challenges, the dialogues and the match setup.
[CreateAssetMenu]
public class Level : ScriptableObject
{
    public enum LevelChallenge
    {
        STANDARD_GOALS,
        HERO_GOAL,
        HERO_ASSIST,
        TOP_CORNER_GOAL,
        BOTTOM_CORNER_GOAL,
        OFF_THE_WOODWORK,
        HEADER_GOAL,
        GREATER_DISTANCE_GOAL,
        LESS_DISTANCE_GOAL,
        FREEKICK_GOAL,
        PENALTY_GOAL,
        SCISSORKICK_GOAL,
        VOLLEY_GOAL,
        MORE_PASSES,
        LESS_PASSES
    }

    public enum TeamStrength
    {
        WEAK,
        AVERAGE,
        STRONG
    }

    public enum StadiumType
    {
        STADIUM_A,
        STADIUM_B,
        STADIUM_C
    }

    public enum DialogueCharacter
    {
        UNCLE,
        FRENEMY,
        FATHER,
        JOURNALIST01,
        JOURNALIST02,
        COACH01
    }

    public enum DialogueExpression
    {
        NORMAL,
        ANGRY,
        HAPPY,
        SURPRISE,
        SAD,
        SERIOUS,
        LAUGHING
    }

    [Serializable]
    public struct LevelSequence
    {
        public SoccerCore.SCSequenceType sequenceType;
        public TextAsset sequence;
        public int minute;
        public SoccerCore.SCTransitionType transitionType;
    }

    [Serializable]
    public struct Challenge
    {
        public LevelChallenge ChallengeType;
        public int ChallengeValue;
    }

    [Serializable]
    public struct DialogueText
    {
        public DialogueCharacter character;
        public string text;
        public DialogueExpression expression;
    }

    public string Title;
    public string EncounterLeague;
    public bool IsTraining;

    // "Home vs Away"; PlayerTeam stands for the team the player chose.
    public string TeamsString;
    public bool Visitor;
    public string FinalScore;
    public StadiumType Stadium;

    public TeamStrength PlayerTeamStrength;
    public TeamStrength OpponentTeamStrength;
    public float PlayerSpeed;
    public float PlayerShoot;
    public float PlayerFreekicks;
    public float PlayerEffect;
    public float PlayerAnticipation;

    public List<LevelSequence> Sequences = new List<LevelSequence>();

    public Challenge Challenge1;
    public Challenge Challenge2;
    public Challenge Challenge3;

    public List<DialogueText> PrePlayDialogue = new List<DialogueText>();
    public List<DialogueText> PostPlayDialogue = new List<DialogueText>();

    [NonSerialized] public Team PlayerTeam;
    [NonSerialized] public Team OpponentTeam;

    // Each gameplay sequence ends in a goal of the player's team.
    public int GetPlayerGoals
    {
        get { return Sequences.FindAll(s => s.sequenceType == SoccerCore.SCSequenceType.PlayerGamePlay).Count; }
    }
}
