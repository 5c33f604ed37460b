namespace QuateVia.avatar.customization
{
    /// <summary>
    /// The avatar module; leaving it returns to the module that opened it.
    /// </summary>
    public class PlayerAvatarCustomization : GameModule
    {
        public static SceneName PreviousModule { get; private set; }

        public static void SetPreviousModule(SceneName scene)
        {
            PreviousModule = scene;
        }

        public override bool ExitModule()
        {
            Game.Instance.ActivateModule(PreviousModule);
            return true;
        }
    }
}
