/*
 * Gives match and cutscene agents their hair, facial hair, hair colour, skin material and name
 * texture. For ordinary agents the look is computed from a team aspect id and a role number, so
 * the same pair always yields the same style. HashRolTeamToStyleColor turns the pair into an
 * AgentStyleAndColor. ChangeHair, ChangeFacialHair and ChangeHairColor then switch child objects
 * under the head bone and set their materials, and MaterialConfigurer applies the skin. The player
 * agent can instead receive an explicit AgentStyleAndColor, whose hair colour is applied as a tint
 * from HairColorValues rather than a swapped material.
 */
using Telvano.CharacterCustomization;
using Telvano.Debugging;
using Telvano.SoccerCORE;
using Telvano.SS;
using Telvano.SS.AI;
using System;
using UnityEngine;


public class MatchAvatarAspectConfigMNG : MonoBehaviour
{
    #region DefinitionValues

    #region constants
    /// <summary>
    /// Child objects under the head bone are looked up as "Player:" plus one of these names, so
    /// every listed name must exist on each agent model.
    /// </summary>
    public static readonly string[] Hairs = { "Pelo01", "Pelo02", "Pelo03", "Pelo04", "Pelo05", "Pelo06", "Pelo07", "Pelo08" };
    public static readonly string[] FacialHairs = { "Barba01", "Barba02", "Bigote01" };

    /// <summary>
    /// Only the player path reads this table, indexed by the style's colour index.
    /// </summary>
    public static readonly Color32[] HairColorValues = {
        new Color32 (251, 198, 59, 255), //Rubio
        new Color32 (255, 140, 1, 255), //Pelirrojo
        new Color32 (184, 120, 42, 255), //Casta√±o claro
        new Color32 (144, 81, 6, 255), //Casta√±o oscuro
        new Color32 (78, 46, 7, 255), //negro-marr√≥n
        new Color32 (34, 30, 25, 255), //negro
        new Color32(251, 243, 224,255), //canas
        new Color32 (195, 73, 73,255) //Rosa
    };

    #endregion
    #endregion

    private static MatchAvatarAspectConfigMNG m_instance;

    public static MatchAvatarAspectConfigMNG Instance
    {
        get {
            // Comparing with false uses Unity's object bool conversion, which also treats a
            // destroyed instance as missing and triggers a fresh search.
            if (m_instance == false)
            {
                m_instance = FindObjectOfType<MatchAvatarAspectConfigMNG>();

                if(m_instance == false)
                {
                    Debug.LogError("NO MatchAvatarAspectConfigMNG");
                }
            }

            return m_instance;
        }
    }

    /// <summary>
    /// Defenders take the enemy id; attackers other than the player take the player team id. The
    /// player gets the explicit style when one is passed, and the public name texture outside
    /// training. In training every attacker, the player included, gets a null name texture.
    /// </summary>
    public void SetAgentsAspect(int playerTeamAspectId, int enemyTeamAspectId, AgentStyleAndColor playerStyle = null)
    {
        foreach (GameObject agent in SequenceMNG.Instance.DefenseAgents)
        {
            ChangeHairAndFacialHairAgentInGame(agent.GetComponent<Agent>(), enemyTeamAspectId);
        }

        GameObject playerAgent = SequenceMNG.Instance.PlayerAgent;
        foreach(GameObject agent in SequenceMNG.Instance.AttackAgents)
        {
            if(agent != playerAgent)
            {
                ChangeHairAndFacialHairAgentInGame(agent.GetComponent<Agent>(), playerTeamAspectId);
            }
            else
            {
                if(playerStyle != null)
                    SetHairAndFacialHairPlayer(agent, playerStyle);

                if (!SoccerCore.IsTraining)
                    SetPlayerNameTex(agent);
            }

            if (SoccerCore.IsTraining)
                SetPlayerNameTex(agent, null);
        }
    }

    /// <summary>
    /// The team roles are swapped here: attackers take the enemy id and defenders take the player
    /// team id. The player agent is left unchanged.
    /// </summary>
    public void SetAgentsAspectAutoplay(int playerTeamAspectId, int enemyTeamAspectId)
    {
        foreach (GameObject agent in SequenceMNG.Instance.AttackAgents)
        {
            ChangeHairAndFacialHairAgentInGame(agent.GetComponent<Agent>(), enemyTeamAspectId);
        }

        GameObject playerAgent = SequenceMNG.Instance.PlayerAgent;
        foreach(GameObject agent in SequenceMNG.Instance.DefenseAgents)
        {
            if(agent != playerAgent)
            {
                ChangeHairAndFacialHairAgentInGame(agent.GetComponent<Agent>(), playerTeamAspectId);
            }
        }
    }

    public void SetAgentsAspectCutScene(GameObject cutScene, int playerTeamAspectId, int enemyTeamAspectId)
    {
        string ALLY_NAME = "Ally";
        string ENEMY_NAME = "Enemy";

        foreach (Transform childTransform in cutScene.transform)
        {
            // A child whose name contains both markers is treated as an ally, since that test runs
            // first.
            if(childTransform.name.Contains(ALLY_NAME))
            {
                ChangeHairAndFacialHairCutscenes(childTransform.gameObject, playerTeamAspectId, childTransform.GetSiblingIndex()); //El orden de cutescene es el mismo que en el partido.
            }
            else if(childTransform.name.Contains(ENEMY_NAME))
            {
                ChangeHairAndFacialHairCutscenes(childTransform.gameObject, enemyTeamAspectId, childTransform.GetSiblingIndex());
            }
        }

    }

    public void SetAgentRandomStyle(GameObject agent, int seed, bool randomRol = false)
    {
        // The seed is used as the team id; the role is 9 unless randomRol picks an integer from 0
        // to 9, as the upper bound of the int Range is exclusive.
        int rol = 9; //Dummy
        if(randomRol)
            rol = UnityEngine.Random.Range(0, 10);

        ChangeHairAndFacialHairAgent(agent, seed, rol);
    }

    public void SetAgentStyleAndColor(GameObject agent, AgentStyleAndColor playerStyle)
    {
        SetHairAndFacialHairPlayer(agent, playerStyle);
        ChangeSkinColor(agent, playerStyle.skinColor);
    }

    public void SetPlayerNameTex(GameObject agent)
    {
        Texture playerNameTex = null;
        playerNameTex = SCPublicParams.Instance.PLAYER_NAME;

        MaterialConfigurer.Instance.SetPlayerName(agent, playerNameTex);
    }

    public void SetPlayerNameTex(GameObject agent, Texture tex)
    {
        MaterialConfigurer.Instance.SetPlayerName(agent, tex);
    }

    private void ChangeHairAndFacialHairCutscenes(GameObject agent, int teamID, int rol)
    {
        ChangeHairAndFacialHairAgent(agent, teamID, rol);
    }

    private void ChangeHairAndFacialHairAgentInGame(Agent agent, int teamID)
    {
        ChangeHairAndFacialHairAgent(agent.gameObject, teamID, (int)agent.Rol);
    }

    /// <summary>
    /// Uses the style exactly as given, with tinted colours (isPlayer true), and never runs the
    /// hash.
    /// </summary>
    private void SetHairAndFacialHairPlayer(GameObject agentPlayer, AgentStyleAndColor playerStyle)
    {
        GameObject headBone = agentPlayer.transform.Find(AgentModelConfig.HeadBone).gameObject;
        GameObject hairObject = ChangeHair(headBone, playerStyle.hairStyle);

        if (hairObject != null)
        {
            int v_colorID = playerStyle.hairColorIndex;
            ChangeHairColor(hairObject, v_colorID, true);
        }

        GameObject facialHairObject = ChangeFacialHair(headBone, playerStyle.facialHairStyle);

        if (facialHairObject != null)
        {
            int v_colorID = playerStyle.facialHairColorIndex;
            ChangeHairColor(facialHairObject, v_colorID, true);
        }

        MaterialConfigurer.Instance.SetSkinMaterials(agentPlayer, playerStyle.skinColor);
    }

    /// <summary>
    /// Uses the hashed style with swapped colour materials (isPlayer false). The result depends
    /// only on teamID and rol, apart from the random facial-hair fallback for negative hashes.
    /// </summary>
    private void ChangeHairAndFacialHairAgent(GameObject agent, int teamID, int rol)
    {
        GameObject headBone = agent.transform.Find(AgentModelConfig.HeadBone).gameObject;
        AgentStyleAndColor styleAndColor = HashRolTeamToStyleColor(teamID, rol);

        GameObject hairObject = ChangeHair(headBone, styleAndColor.hairStyle);
        if (hairObject != null)
        {
            ChangeHairColor(hairObject, styleAndColor.hairColorIndex, false);
        }

        GameObject facialHairObject = ChangeFacialHair(headBone, styleAndColor.facialHairStyle);
        if (facialHairObject != null)
        {
            ChangeHairColor(facialHairObject, styleAndColor.facialHairColorIndex, false);
        }

        MaterialConfigurer.Instance.SetSkinMaterials(agent, styleAndColor.skinColor);
    }

    private AgentStyleAndColor HashRolTeamToStyleColor(int idTeam, int rol)
    {
        AgentStyleAndColor v_styleAndColor = new AgentStyleAndColor();

        int hairsCount = Hairs.Length;
        int facialHairsCount = FacialHairs.Length;
        int hairColorsCount = MaterialConfigurer.Instance.HairsColor.Count;

        // Three extra slots past each list give outcomes with no hair or no facial hair. With 8
        // hairs and 3 facial hairs the periods are 11 and 6.
        int passing = hairsCount + 3;
        int passingFH = facialHairsCount + 3;
        // Example: idTeam 20, rol 4 gives 20 % 17 + 4 = 7, so hair 7 % 11 = 7 selects Pelo08 and
        // facial hair 7 % 6 = 1 selects Barba02. Hair indices 8 to 10 and facial hair indices 3 to
        // 5 leave that slot empty.
        int hashRes = idTeam % (passing + passingFH) + rol;

        int defaultSkinColors = 3;
        int unlockableSkinColors = 5;

        //Hairs
        int hair = hashRes % passing;

        // C# remainder keeps the sign, so a negative team id can yield a negative index; hair then
        // falls back to the first style.
        if(hair < 0)
        {
            hair = 0;
        }

        v_styleAndColor.hairStyle = hair < hairsCount ? Hairs[hair] : string.Empty;

        //Facial Hairs
        int facialHair = hashRes % passingFH;

        // A negative facial-hair index is replaced by a random valid one, so this case alone is
        // not repeatable.
        if (facialHair < 0)
            facialHair = UnityEngine.Random.Range(0, facialHairsCount);

        v_styleAndColor.facialHairStyle = facialHair < facialHairsCount ? FacialHairs[facialHair] : string.Empty;

        //Colores (usamos el mismo para hair y facialHair, la idea es que tengan que ser iguales)
        int colorHairs = (idTeam % hairColorsCount) + rol;

        // Hair and facial hair share one index into MaterialConfigurer's list. For example, idTeam
        // 20, rol 4 and a list of 6 give (2 + 4) % 6 = 0.
        v_styleAndColor.hairColorIndex = colorHairs % hairColorsCount;
        v_styleAndColor.facialHairColorIndex = v_styleAndColor.hairColorIndex;

        //Para el color de la piel usamos un numero diferente que para el color del pelo
        int skinColorSeed = (idTeam % unlockableSkinColors) + rol;
        // Remainders 3 and 4 fold back to 0, so only the three default skins result, and 0 comes
        // up more often. Example: idTeam 20, rol 4 gives (0 + 4) % 5 = 4, which becomes 0.
        v_styleAndColor.skinColor = skinColorSeed % unlockableSkinColors;
        if(v_styleAndColor.skinColor > defaultSkinColors-1)
        {
            v_styleAndColor.skinColor = 0;
        }

        return v_styleAndColor;
    }

    private void ChangeSkinColor(GameObject agent, int skinColor)
    {
        MaterialConfigurer.Instance.SetSkinMaterials(agent, skinColor);
    }

    private GameObject ChangeHair(GameObject agent, string hairStyle)
    {
        GameObject hair = null;
        GameObject hairPrefab = null;
        // The loop stops at the first active hair child. If none is active, the variable ends on
        // the last one, which is inactive, so nothing is hidden below.
        foreach (string hairName in Hairs)
        {
            hair = agent.transform.Find("Player:" + hairName).gameObject;

            if (hair.activeSelf)
                break;
        }

        if (hair != null && hair.activeSelf)
            hair.SetActive(false);


        if (!string.IsNullOrEmpty(hairStyle))
        {
            // Style names written with "Hair" map to the "Pelo" child names, for example Hair03 to
            // Pelo03.
            hairStyle = hairStyle.Replace("Hair", "Pelo");

            hairPrefab = agent.transform.Find("Player:" + hairStyle).gameObject;
            hairPrefab.SetActive(true);
        }


        return hairPrefab;
    }

    private GameObject ChangeFacialHair(GameObject agent, string facialHairStyle)
    {
        GameObject facialHair = null;
        GameObject facialHairPrefab = null;

        // A non-empty style that does not map to a listed name leaves the current facial hair
        // untouched and returns null, so no colour is applied.
        if(string.IsNullOrEmpty(facialHairStyle) || IsDefinedFacialHair(facialHairStyle.Replace("Beard", "Barba").Replace("Moustache", "Bigote")))
        {
            foreach (string facialHairName in FacialHairs)
            {
                facialHair = agent.transform.Find("Player:" + facialHairName).gameObject;

                if (facialHair.activeSelf)
                    break;
            }

            if (facialHair != null && facialHair.activeSelf)
                facialHair.SetActive(false);

            if (!string.IsNullOrEmpty(facialHairStyle))
            {
                facialHairStyle = facialHairStyle.Replace("Beard", "Barba");
                facialHairStyle = facialHairStyle.Replace("Moustache", "Bigote");

                facialHairPrefab = agent.transform.Find("Player:" + facialHairStyle).gameObject;
                facialHairPrefab.SetActive(true);
            }
        }
        

        return facialHairPrefab;
    }

    private bool IsDefinedFacialHair(string facialHairStyle)
    {
        foreach (string hair in FacialHairs)
        {
            if(hair.Equals(facialHairStyle))
                return true;
        }

        return false;
    }

    private void ChangeHairColor(GameObject hair, int colorStyleIndex, bool isPlayer)
    {
        if (hair != null)
        {
            // An index of -1 falls back to entry 4 in both the tint table and the material list.
            if(colorStyleIndex == -1)
            {
                colorStyleIndex = 4;
            }

            // The player tints the renderer's own material instance; other agents get the shared
            // material from MaterialConfigurer swapped in.
            if (isPlayer)
                hair.GetComponent<MeshRenderer>().material.color = HairColorValues[colorStyleIndex];
            else
                hair.GetComponent<MeshRenderer>().material = MaterialConfigurer.Instance.HairsColor[colorStyleIndex];
        }
    }

}
