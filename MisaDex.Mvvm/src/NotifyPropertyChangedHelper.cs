/*
 * Stores new values into a caller's backing field and raises PropertyChanged when the value really
 * changes, with the wrapped INotifyPropertyChanged object as the sender. Property names come
 * either from plain strings or from lambdas such as x => x.Property. CheckPropertyValid checks
 * each lambda by reflection and throws ArgumentException unless it names a property of the
 * expected type. Listeners subscribe to this helper's own PropertyChanged event, and the
 * implementer given to the constructor is the sender of every event.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Diagnostics;
using System.Globalization;

namespace MisaDex.Mvvm
{
    public class NotifyPropertyChangedHelper
    {
        public NotifyPropertyChangedHelper(INotifyPropertyChanged implementer)
        {
            Implementer = implementer;
        }
                
        // Use this like:  Model.SafeSetProperty(this, ref property, value, x => x.Property);
        public void SafeSetProperty<TClass, TProperty>(TClass instance, ref TProperty property, TProperty value, Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            PropertyInfo pi = CheckPropertyValid<TClass,TProperty>(modifiedPropertyLambda);

            // Only the property's name is used after validation, so the event name always matches
            // the property the lambda pointed at.
            SetProperty<TClass, TProperty>(ref property, value, pi.Name);
        }

        // Use this like:  Model.SafeSetProperty(this, () => property = value, x => x.Property)
        // This is useful when the property must be set through another mechanism,
        // such as a dispatcher:
        // Dispatcher.BeginInvoke(() => property = value);
        internal void SafeSetProperty<TClass, TProperty>(TClass instance, Action setPropertyAction, Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            PropertyInfo pi = CheckPropertyValid<TClass, TProperty>(modifiedPropertyLambda);

            // The action runs first and the event is then raised unconditionally, unlike
            // SetProperty, which raises only on an actual change.
            setPropertyAction();

            RaisePropertyChanged(pi.Name);
        }

        // Use this like:  SafeSetProperty(ref property, value, () => this.Property);
        // The property must belong to the implementer's type.
        public void SafeSetProperty<TProperty>(ref TProperty property, TProperty value, Expression<Func<TProperty>> modifiedPropertyLambda)
        {
            // The check uses the runtime type of the implementer, so a subclass can name
            // properties declared on its base types.
            PropertyInfo pi = CheckPropertyValid(Implementer.GetType(), modifiedPropertyLambda);

            // TClass is not used by SetProperty; INotifyPropertyChanged only fills the type
            // parameter.
            SetProperty<INotifyPropertyChanged, TProperty>(ref property, value, pi.Name);
        }

        public static PropertyInfo CheckPropertyValid<TClass, TProperty>(Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            return CheckPropertyValid(typeof(TClass), modifiedPropertyLambda);
        }

        private static PropertyInfo CheckPropertyValid(Type thisType, LambdaExpression modifiedPropertyLambda)
        {
            // Extract the modified property from the lambda "x => x.Property"
            MemberExpression memberExpression = modifiedPropertyLambda.Body as MemberExpression;
            if (memberExpression == null)
            {
                UnaryExpression unaryExpression = modifiedPropertyLambda.Body as UnaryExpression;

                // A lambda whose body converts the property value, for example by boxing to
                // object, wraps the member access in a UnaryExpression, so the operand is
                // unwrapped before the member is inspected.
                memberExpression = unaryExpression == null ? null : unaryExpression.Operand as MemberExpression;
                if (memberExpression == null)
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Expression '{0}' refers to a method, not a property.", modifiedPropertyLambda.ToString()));
            }

            PropertyInfo propertyInfo = memberExpression.Member as PropertyInfo;
            if (propertyInfo == null)
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Expression '{0}' refers to a field, not a property.", modifiedPropertyLambda.ToString()));

            // The property must be reflected from thisType itself or from one of its base classes;
            // any unrelated type is rejected.
            if (thisType != propertyInfo.ReflectedType && !thisType.IsSubclassOf(propertyInfo.ReflectedType))
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Expresion '{0}' refers to a property that is not from type {1}.", modifiedPropertyLambda.ToString(), thisType));

            return propertyInfo;
        }

        public void SetProperty<TClass, TProperty>(ref TProperty property, TProperty value, params string[] modifiedPropertyNames)
        {
            // The value counts as changed when either side is non-null and Equals fails, so two
            // nulls are equal and raise nothing. For example, property "a" with value null passes
            // the second test: the field becomes null and the events fire.
            if ((value != null && !value.Equals(property)) || (property != null && !property.Equals(value)))
            {
                property = value;

                // One event is raised per name, in the given order; with no names the field is
                // still updated but nothing is raised.
                foreach (var n in modifiedPropertyNames)
                    RaisePropertyChanged(n);
            }
        }

        [Conditional("DEBUG")]
        private static void ValidatePropertyExists<TClass>(string propertyName)
        {
            // Verify that the property name refers to an existing property for this ViewModel
            if (typeof(TClass).GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public) == null)
                throw new ArgumentException("Property does not exist: " + propertyName);
        }



        #region Notifications
        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaisePropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(Implementer, new PropertyChangedEventArgs(propertyName));
        }

        internal void RaisePropertyChanged(params string[] propertyNames)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                // The handler snapshot is taken once, so every name in this call goes to the same
                // set of subscribers.
                foreach (var p in propertyNames)
                    handler(Implementer, new PropertyChangedEventArgs(p));
            }
        }

        public void RaisePropertyChanged<TClass, TProperty>(TClass instance, Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            PropertyInfo pi = CheckPropertyValid<TClass, TProperty>(modifiedPropertyLambda);

            RaisePropertyChanged(pi.Name);
        }

        INotifyPropertyChanged Implementer { get; set; }

        #endregion
    }
}
