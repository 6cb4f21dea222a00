/*
 * An observable collection with a list-returning search. Every constructor and change notification
 * comes from ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Synotec.Mobile.ViewModels
{
    public class EnhancedObservableCollection<T> : ObservableCollection<T>
    {
        public EnhancedObservableCollection()
        {
        }

        public EnhancedObservableCollection(IEnumerable<T> items) : base(items)
        {
        }

        public List<T> FindAll(Predicate<T> match)
        {
            // Tests each item in order and answers a new list, so later changes to the collection
            // leave it as it is.
            return this.Where(i => match(i)).ToList();
        }
    }
}
