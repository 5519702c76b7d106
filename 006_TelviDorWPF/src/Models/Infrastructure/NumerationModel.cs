/*
 * Wraps entities with running display numbers. Create sets the number directly, while Build
 * numbers a whole sequence lazily, starting one past the given offset.
 */
using TelviDor.WPF.ViewModels;
using System.Collections.Generic;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class NumerationModel<TEntity> : ViewModelBase
    {
        private int _number;
        public int Number
        {
            get
            {
                return _number;
            }
            set
            {
                SetProperty(ref _number, value);
            }
        }
        public TEntity Entity { get; set; }

        public static NumerationModel<TEntity> Create(TEntity model, int n)
        {
            return new NumerationModel<TEntity> { Entity = model, Number = n };
        }
        public static IEnumerable<NumerationModel<TEntity>> Build(IEnumerable<TEntity> models, int startpaginationNumber = 0)
        {
            // Numbering is one-based after the offset: with startpaginationNumber 20 and three
            // models, the numbers are 21, 22 and 23. Because Build is an iterator, each
            // enumeration starts again from this value and creates new wrappers.
            int startNumeration = startpaginationNumber + 1;
            foreach (var model in models)
            {
                yield return new NumerationModel<TEntity> { Entity = model, Number = startNumeration++ };
            }

        }
    }
}
