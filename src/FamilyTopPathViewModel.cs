/*
 * Wraps a root PathPerson in a PathViewModel, which builds the whole child view-model tree, and
 * exposes it as a one-item collection so a tree control binds to a single top node.
 */
using System.Collections.ObjectModel;

namespace DalvoVel
{
    public class FamilyTopPathViewModel
    {
        readonly ObservableCollection<PathViewModel> _pathListCollection;
        readonly PathViewModel _PathList;

        public FamilyTopPathViewModel(PathPerson rootPathPerson)
        {
            _PathList = new PathViewModel(rootPathPerson);
            _pathListCollection = new ObservableCollection<PathViewModel>(
                new PathViewModel[] { _PathList });
        }

        public ObservableCollection<PathViewModel> PathListCollection
        {
            get { return _pathListCollection; }
        }
    }
}
