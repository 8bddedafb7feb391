/*
 * Holds analytics event names as string constants, grouped into sign-up, login and logout flows,
 * with a numeric step in each name giving its order within the flow.
 */
namespace Gartevik.Core
{
    public static class CoreAnalyticsEventNames
    {
        //SignUp
        public const string SignUp_1_Request = nameof(SignUp_1_Request);
        /// <summary>
        /// nameof makes each of these values identical to its constant's name, so renaming a
        /// constant also changes the event text.
        /// </summary>
        public const string SignUp_2_Completed = nameof(SignUp_2_Completed);
        public const string SignUp_3_Failed = nameof(SignUp_3_Failed);
        public const string SignUp_4_Preferences = nameof(SignUp_4_Preferences);
        public const string SignUp_5_Allergens = nameof(SignUp_5_Allergens);
        public const string SignUp_6_Finalizing = nameof(SignUp_6_Finalizing);
        public const string SignUp_7_Finalized = nameof(SignUp_7_Finalized);

        //Login
        public const string Login_1_Request = nameof(Login_1_Request);
        public const string Login_2_Completed = nameof(Login_2_Completed);
        public const string Login_3_Failed = nameof(Login_3_Failed);

        //Logout
        public const string Logout_1_Request = nameof(Logout_1_Request);
        public const string Logout_2_Completed = "Logout_2_Completed ";
        public const string Logout_3_Failed = "Logout_3_Failed ";
    }
}
