/*
 * Wraps a DeepScanNodes root in a DeepScanViewModel, exposes it to bindings through Roots, and
 * supplies a command that steps through matching nodes. Each run of SearchCommand moves one step
 * along a lazily built depth-first match sequence for SearchText. It selects the hit and expands
 * its parent, and starts over from the top once the sequence runs out. Changing SearchText
 * discards the current position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;


namespace DalvoVel
{
    /// <summary>
    /// Exposes one scan tree to the view. Roots always starts with exactly one item, the root
    /// built here. Search walks that tree one match at a time.
    /// </summary>
    public class DeepScanFamilyModel : INotifyPropertyChanged
    {

        public DeepScanViewModel _rootDeepScanNodes;
        public ObservableCollection<DeepScanViewModel> _roots { get; set; }
        public ObservableCollection<DeepScanViewModel> _deepscan { get; set; }
        public ObservableCollection<DeepScanFamilyModel> _twoObservable { get; set; }
        private readonly ICommand _searchCommand;
        private ICommand _selectedItemChangedCommand;
        private string _searchText = string.Empty;
        /// <summary>
        /// Position in the current match sequence; null until the first search and again after each
        /// change of SearchText.
        /// </summary>
        private IEnumerator<DeepScanViewModel> _matchEnumerator;
        public DeepScanFamilyModel(DeepScanNodes rootDeepScanNodes)
        {
            this._rootDeepScanNodes = new DeepScanViewModel(rootDeepScanNodes);
            // Roots holds the same instance that search walks, so a selection made by search shows
            // on the bound tree item.
            this._roots = new ObservableCollection<DeepScanViewModel>(new DeepScanViewModel[] { this._rootDeepScanNodes });
            this._searchCommand = new SearchFamilyTreeCommand(this);
        }
        public ObservableCollection<DeepScanFamilyModel> TwoObservable
        {
            get { return this._twoObservable; }
            set
            {
                this._twoObservable = value;
                this.OnPropertyChanged("TwoObservable");
            }

        }
        public ObservableCollection<DeepScanViewModel> Roots
        {
            get { return this._roots; }
            set
            {
                this._roots = value;
                this.OnPropertyChanged("Roots");
            }

        }

        public ObservableCollection<DeepScanViewModel> DeepScan
        {
            get { return this._deepscan; }
            set
            {
                this._deepscan = value;
                this.OnPropertyChanged("DeepScan");
            }

        }
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        public ICommand SearchCommand
        {
            get { return this._searchCommand; }
        }

        public ICommand SelectedItemChangedCommand
        {
            get
            {
                return this._selectedItemChangedCommand;
            }
        }
        public string SearchText
        {
            get
            {
                return this._searchText;
            }
            set
            {
                // Reassigning identical text keeps the enumerator, so the next search continues to
                // the following match instead of restarting.
                if (value == this._searchText)
                    return;

                this._searchText = value;
                // Dropping the enumerator makes PerformSearch rebuild matches for the new text; no
                // change notification is raised for SearchText.
                this._matchEnumerator = null;
            }
        }
        private void PerformSearch()
        {
            // Rebuilds both on the first search and when MoveNext passes the last match, so with
            // matches A and B three runs select A, B, then A again.
            if (this._matchEnumerator == null
                    || !this._matchEnumerator.MoveNext())
                this.RestartMatchEnumerator();

            DeepScanViewModel person = this._matchEnumerator.Current;
            // Returns without selecting when Current holds no item.
            if (person == null)
                return;

            // Only the immediate parent is expanded before selecting the match.
            if (person.Parent != null)
                person.Parent.IsExpanded = true;
            person.IsSelected = true;
        }
        private void RestartMatchEnumerator()
        {
            IEnumerable<DeepScanViewModel> matches = this.FindMatches(this._searchText, this._rootDeepScanNodes);
            this._matchEnumerator = matches.GetEnumerator();
            // This first MoveNext primes Current for PerformSearch; when nothing matches, a
            // message box is shown instead.
            if (!this._matchEnumerator.MoveNext())

                MessageBox.Show("No matching names were found.", "Try Again", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        /// <summary>
        /// Lazy pre-order walk: a node is yielded before its descendants, children in ChildrenDeep
        /// order, and nodes are tested only as far as the caller advances.
        /// </summary>
        private IEnumerable<DeepScanViewModel> FindMatches(string searchText, DeepScanViewModel node)
        {
            if (node.NameContainsText(searchText))
                yield return node;

            foreach (DeepScanViewModel child in node.ChildrenDeep)
                foreach (DeepScanViewModel match in this.FindMatches(searchText, child))
                    yield return match;
        }
        #region SearchTreeCommand

        /// <summary>
        /// Forwards Execute to PerformSearch on the owning model; CanExecute always returns true.
        /// </summary>
        private class SearchFamilyTreeCommand : ICommand
        {
            private readonly DeepScanFamilyModel _familyTree;
            public SearchFamilyTreeCommand(DeepScanFamilyModel familyTree)
            {
                this._familyTree = familyTree;
            }
            public bool CanExecute(object parameter)
            {
                return true;
            }

            /// <summary>
            /// CanExecute never changes, so handlers are neither stored nor raised.
            /// </summary>
            public event EventHandler CanExecuteChanged
            {
                add { }
                remove { }
            }
            public void Execute(object parameter)
            {
                this._familyTree.PerformSearch();
            }
        }
        #endregion
    }
}
