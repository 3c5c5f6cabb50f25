namespace Host
{
    static class MenuScenes
    {
        public static void Register() { }
    }
}
