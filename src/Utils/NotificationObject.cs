using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Octane.Utils {
    /// <summary>
    /// Base for bindable objects: raises PropertyChanged with the member name of an expression
    /// such as () => Name. The member may belong to another object.
    /// </summary>
    public abstract class NotificationObject : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression) {
            var handler = PropertyChanged;
            if (handler != null) {
                var member = (MemberExpression)propertyExpression.Body;
                handler(this, new PropertyChangedEventArgs(member.Member.Name));
            }
        }
    }
}
