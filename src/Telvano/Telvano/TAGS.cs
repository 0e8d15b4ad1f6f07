namespace Telvano
{
    public static class TAGS
    {
        public const string LAYER_AGENT = "LAYER_AGENT";
        public const string LAYER_GOALKEEPER_MINIGAME = "LAYER_GOALKEEPER_MINIGAME";
        public const string LAYER_GROUND = "LAYER_GROUND";
        public const string LAYER_INTERACT_BALL = "LAYER_INTERACT_BALL";
        public const string LAYER_TOUCH_INIT = "LAYER_TOUCH_INIT";
        public const string LAYER_TOUCH_SWIPE = "LAYER_TOUCH_SWIPE";
    }
}
