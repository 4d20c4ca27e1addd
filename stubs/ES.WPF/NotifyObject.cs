// Replaces the ES.WPF library (not available): only the members TALDAREN.Controllers calls,
// written from its callers.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace ES.WPF.MVVM
{
    /// <summary>Base class raising PropertyChanged for a property named by a lambda.</summary>
    public abstract class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = (MemberExpression)property.Body;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(member.Member.Name));
        }
    }
}
