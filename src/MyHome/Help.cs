namespace MyHome
{
    public static class Help
    {
        /// <summary>
        /// The default home: an empty room.
        /// </summary>
        public static string GetDefalutHomeJsonStr()
        {
            return "{\"entities\": []}";
        }
    }
}
