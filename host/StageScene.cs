namespace Host
{
    static class StageScene
    {
        public static void Register() { }
    }
}
