namespace ralrovan
{
    public static class RandomSource
    {
        public static readonly System.Random rand = new System.Random();
    }
}
