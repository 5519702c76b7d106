/*
 * Adds an attached model to the decimal text holder, so a ValueModelChanged listener receives the
 * typed wrapper and can reach the model that owns the edited value.
 */
using System;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class StringToDecimalRepresentor<T> : StringToDecimalRepresentor
    {

        public event Action<StringToDecimalRepresentor<T>> ValueModelChanged;
        public T Model { get; }

        public StringToDecimalRepresentor(decimal value, T model) : base(value)
        {
            Model = model;
        }

        /// <summary>
        /// ValueModelChanged is raised first, then the base ValueChanged event.
        /// </summary>
        protected override void OnValueChanged()
        {
            ValueModelChanged?.Invoke(this);
            base.OnValueChanged();
        }
    }
}
