/*
 * Holds two shared NODE roots as static fields. The finalizer resets both to their default values.
 */
namespace DalvoVel
{
    class TreeRoots
    {
        public static NODE Commontree;
        public static NODE DeletedTree;

        private TreeRoots()
        { }
        ~TreeRoots()
        {
            Commontree = default(NODE);
            DeletedTree = default(NODE);

        }


    }
}
