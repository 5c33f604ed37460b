namespace QuateVia.user
{
    /// <summary>
    /// The user the game runs for: the local user of this device (there is no sign-in).
    /// </summary>
    public class UserHandler
    {
        private static UserHandler instance;
        private User currentUser;

        public static UserHandler Instance
        {
            get { return instance ?? (instance = new UserHandler()); }
        }

        public User CurrentUser
        {
            get
            {
                if (currentUser == null)
                {
                    LoadUser();
                }
                return currentUser;
            }
        }

        /// <summary>
        /// Loads the local user, made and saved when there is none.
        /// </summary>
        public void LoadUser()
        {
            currentUser = User.LoadLocal();
        }
    }
}
