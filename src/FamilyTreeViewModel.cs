using System.Collections.ObjectModel;

namespace DalvoVel
{
    /// <summary>
    /// Exposes the quick-scan tree to the view. _quickscan always holds exactly one item, the root
    /// built here, so a tree bound to it shows the root itself as the top node.
    /// </summary>
    public class FamilyTreeViewModel
    {
        public ObservableCollection<PersonViewModel> _quickscan { get; set; }
        public FamilyTreeViewModel(Person rootPerson)
        {
            this._quickscan = new ObservableCollection<PersonViewModel>(new PersonViewModel[] { new PersonViewModel(rootPerson) });
        }
    }
}
