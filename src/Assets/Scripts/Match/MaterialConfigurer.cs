using System.Collections.Generic;
using UnityEngine;

// Dresses the match: the kit materials the teams share (shirt colours and pattern, pants, shields, boots), the goalkeeper's
// and the referees' kits, the agents' skins, names and numbers. The kits live on the agents' "Player:PlayerEquipacion" renderer.
public class MaterialConfigurer : MonoBehaviour
{
    const string KIT = "Player:Geometria/Player:PlayerEquipacion";
    const string BODY = "Player:Geometria/" + AgentModelConfig.Body;

    static MaterialConfigurer s_instance;

    public static MaterialConfigurer Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = FindObjectOfType<MaterialConfigurer>();
            return s_instance;
        }
    }

    public Material AllyMaterial;
    public Material EnemyMaterial;
    public Material GoalkeeperMaterial;
    public List<Material> RefereeMaterials;
    public List<Material> HairsColor;
    public Material[] SkinMaterials;
    public Texture[] ShirtTextures;
    public Texture[] Shields;
    public Texture Boots;

    string[] m_allyNames = new string[0];
    string[] m_enemyNames = new string[0];
    int[] m_allyNumbers = new int[0];
    int[] m_enemyNumbers = new int[0];

    public string PlayerName { get; private set; }

    void Awake()
    {
        s_instance = this;
    }

    public Texture GetTextureTShirt(SCTypes.TipoEquipacion clothesType)
    {
        return ShirtTextures[(int)clothesType % ShirtTextures.Length];
    }

    public void ConfigureAllyMaterials(Color shirt1, Color shirt2, Color pants, SCTypes.TipoEquipacion clothesType)
    {
        SetKit(AllyMaterial, shirt1, shirt2, pants, clothesType);
    }

    public void ConfigureEnemyMaterials(Color shirt1, Color shirt2, Color pants, SCTypes.TipoEquipacion clothesType)
    {
        SetKit(EnemyMaterial, shirt1, shirt2, pants, clothesType);
    }

    public void ConfigureGoalkeeperMaterials(Color shirt)
    {
        GoalkeeperMaterial.SetColor("_Shirt1", shirt);
    }

    void SetKit(Material kit, Color shirt1, Color shirt2, Color pants, SCTypes.TipoEquipacion clothesType)
    {
        kit.SetColor("_Shirt1", shirt1);
        kit.SetColor("_Shirt2", shirt2);
        kit.SetColor("_Pants", pants);
        kit.SetTexture("_ShirtTex", GetTextureTShirt(clothesType));
    }

    public void ConfigureAllyShields(int shield, bool useAsRandomSeed)
    {
        AllyMaterial.SetTexture("_ShieldTex", PickShield(shield, useAsRandomSeed));
    }

    public void ConfigureEnemyShields(int shield, bool useAsRandomSeed)
    {
        EnemyMaterial.SetTexture("_ShieldTex", PickShield(shield, useAsRandomSeed));
    }

    Texture PickShield(int shield, bool useAsRandomSeed)
    {
        int index = useAsRandomSeed ? new System.Random(shield).Next(Shields.Length) : shield % Shields.Length;
        return Shields[index];
    }

    public void SetAgentBoots()
    {
        AllyMaterial.SetTexture("_BootsTex", Boots);
        EnemyMaterial.SetTexture("_BootsTex", Boots);
    }

    public void SetEnemyMaterials(GameObject agent)
    {
        agent.transform.Find(KIT).GetComponent<Renderer>().sharedMaterial = EnemyMaterial;
    }

    public void SetOutfitMaterial(GameObject character, Material outfit)
    {
        character.transform.Find(KIT).GetComponent<Renderer>().sharedMaterial = outfit;
    }

    public void SetSkinMaterials(GameObject agent, int skinColor)
    {
        agent.transform.Find(BODY).GetComponent<Renderer>().sharedMaterial = SkinMaterials[skinColor];
    }

    public void SetPlayerName(GameObject agent, Texture name)
    {
        agent.transform.Find(KIT).GetComponent<Renderer>().material.SetTexture("_NameTex", name);
    }

    public void RenderNamesAndNumbers(string[] allyNames, int[] allyNumbers, string[] enemyNames, int[] enemyNumbers, int allyAspectId, int enemyAspectId)
    {
        m_allyNames = allyNames;
        m_allyNumbers = allyNumbers;
        m_enemyNames = enemyNames;
        m_enemyNumbers = enemyNumbers;
    }

    // The agents of the sequence wear the numbers in team order.
    public void SetAgentNameAndNumbers()
    {
        SetNumbers(SequenceMNG.Instance.AttackAgents, m_allyNumbers);
        SetNumbers(SequenceMNG.Instance.DefenseAgents, m_enemyNumbers);
    }

    // The players walking out in the cut-scenes, "Ally*" and "Enemy*", wear them too.
    public void SetTransitionNamesAndNumbers()
    {
        List<GameObject> allies = new List<GameObject>();
        List<GameObject> enemies = new List<GameObject>();
        foreach (Transform cutScene in MatchGamePlay_LS.Instance.transform.Find("CutScenes"))
            foreach (Transform child in cutScene)
            {
                if (child.name.StartsWith("Ally"))
                    allies.Add(child.gameObject);
                else if (child.name.StartsWith("Enemy"))
                    enemies.Add(child.gameObject);
            }
        SetNumbers(allies, m_allyNumbers);
        SetNumbers(enemies, m_enemyNumbers);
    }

    public void SetPlayerAgentNameAndNumber(string playerName, int number)
    {
        PlayerName = playerName;
        // A goalkeeper sequence is played by the opponents alone: no agent wears the player's shirt.
        if (SequenceMNG.Instance.PlayerAgent != null)
            SequenceMNG.Instance.PlayerAgent.transform.Find(KIT).GetComponent<Renderer>().material.SetFloat("_Number", number);
    }

    void SetNumbers(List<GameObject> agents, int[] numbers)
    {
        for (int i = 0; i < agents.Count && numbers.Length > 0; i++)
            agents[i].transform.Find(KIT).GetComponent<Renderer>().material.SetFloat("_Number", numbers[i % numbers.Length]);
    }
}
