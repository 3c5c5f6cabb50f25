namespace Host
{
    static class AccountPrefabs
    {
        public static void Register() { }
    }
}
