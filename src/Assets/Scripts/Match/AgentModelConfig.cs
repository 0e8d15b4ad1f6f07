// Names of the pieces of an agent's model that scripts look for.
public static class AgentModelConfig
{
    public const string HeadBone = "Player:Skeleton/Player:Head";
    public const string Body = "Player:Cuerpo";
    public const string FakeShadow = "FakeShadow";
}
