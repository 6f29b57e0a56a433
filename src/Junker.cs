namespace DalvoVel
{
    /// <summary>
    /// Holds the two tree roots as static fields shared program-wide.
    /// </summary>
    class Junker
    {
        /// <summary>
        /// The finalizer resets both roots to default.
        /// </summary>
        public static NODE Commontree;
        public static NODE DeletedTree;

        private Junker()
        { }
        ~Junker()
        {
            Commontree = default(NODE);
            DeletedTree = default(NODE);

        }


    }
}
