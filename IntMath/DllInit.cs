namespace IntMath {
    // ugly inititalization for multiple svr dll type...
    public static class DllInit {
        /// <summary>
        /// This returns only the library name and has no side effects here.
        /// </summary>
        public static string Init() {
            return "IntMath";
        }
    }
}
