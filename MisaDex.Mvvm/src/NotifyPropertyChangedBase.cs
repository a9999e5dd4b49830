using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Reflection;
using System.Diagnostics;

namespace MisaDex.Mvvm
{
    public class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        #region FIELDS

        /// <summary>
        /// Created once in the constructor and never replaced, so every raise and subscription on
        /// this object goes through the same helper.
        /// </summary>
        private NotifyPropertyChangedHelper PropertyChangedHelper { get; set; }

        #endregion

        #region CONSTRUCTORS

        public NotifyPropertyChangedBase()
        {
            PropertyChangedHelper = new NotifyPropertyChangedHelper(this);
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Suspend binding of TwoWay properties
        /// </summary>
        protected bool IsBindingSuspended { get; private set; }

        #endregion

        #region METHODS

        /// <summary>
        /// Set property to new value if it has changed, raise event for provided listed dependencies
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <param name="modifiedPropertyNames"></param>
        public void SetProperty<T>(ref T property, T value, params string[] modifiedPropertyNames)
        {
            // Equality goes through the old value's Equals, so a type overriding Equals decides
            // what counts as a change; null to null and equal values leave the field untouched and
            // raise nothing.
            if (property == null && value != null
              || property != null && !property.Equals(value))
            {
                //only raise for properties that CHANGE
                property = value;

                //raise the given Dependents
                foreach (var id in modifiedPropertyNames)
                    RaisePropertyChanged(id);
            }
        }

        /// <summary>
        /// The attribute removes calls to this method from non-DEBUG builds, so a wrong name is
        /// only caught while debugging.
        /// </summary>
        [Conditional("DEBUG")]
        private void ValidatePropertyExists(string propertyName)
        {
            // Static is included with Public and Instance, so a public static property also
            // satisfies the check.
            if (this.GetType().GetProperty(
                propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                == null)
                throw new ArgumentException("Property does not exist: " + propertyName);
        }

        #region RAISE PROPERTY CHANGED METHODS

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedHelper.RaisePropertyChanged(propertyName);
        }

        /// <summary>
        /// An empty array is accepted; whether it raises anything is up to the helper.
        /// </summary>
        protected void RaisePropertyChanged(params string[] propertyNames)
        {
            PropertyChangedHelper.RaisePropertyChanged(propertyNames);
        }

        protected void RaisePropertyChanged<TClass, TProperty>(TClass instance, Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            PropertyChangedHelper.RaisePropertyChanged(instance, modifiedPropertyLambda);
        }
        
        public void RaisePropertyChanged<TClass, TProperty>(Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
            where TClass : NotifyPropertyChangedBase
        {
            // The cast throws InvalidCastException if TClass is a subclass this object is not an
            // instance of, so TClass should be the caller's own type.
            PropertyChangedHelper.RaisePropertyChanged((TClass)this, modifiedPropertyLambda);
        }

        #endregion

        #region SAFE SET PROPERTY METHODS

        /// <summary>
        /// Set property to new value if it has changed, raise event for specified lambda
        /// </summary>
        /// <typeparam name="TClass"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="instance"></param>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <param name="modifiedPropertyLambda"></param>
        protected void SafeSetProperty<TClass, TProperty>(TClass instance, ref TProperty property, TProperty value, Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            // every time a property is set, all properties marked as dependent on that property are raised
            PropertyChangedHelper.SafeSetProperty<TClass, TProperty>(instance, ref property, value, modifiedPropertyLambda);
        }

        /// <summary>
        /// Set property to new value if it has changed, raise event for the property named by the lambda
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="property"></param>
        /// <param name="value"></param>
        /// <param name="modifiedPropertyLambda">() => this.Property</param>
        protected void SafeSetProperty<TProperty>(ref TProperty property, TProperty value, Expression<Func<TProperty>> modifiedPropertyLambda)
        {
            PropertyChangedHelper.SafeSetProperty<TProperty>(ref property, value, modifiedPropertyLambda);
        }

        /// <summary>
        /// Execute action if property has changed, raise event for specified lambda
        /// </summary>
        /// <typeparam name="TClass"></typeparam>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="instance"></param>
        /// <param name="setPropertyAction"></param>
        /// <param name="modifiedPropertyLambda"></param>
        protected void SafeSetProperty<TClass, TProperty>(TClass instance, Action setPropertyAction, Expression<Func<TClass, TProperty>> modifiedPropertyLambda)
        {
            // every time a property is set, all properties marked as dependent on that property are raised
            PropertyChangedHelper.SafeSetProperty<TClass, TProperty>(instance, setPropertyAction, modifiedPropertyLambda);
        }

        #endregion

        /// <summary>
        /// Suspend binding of TwoWay properties
        /// </summary>
        public virtual void SuspendBinding()
        {
            // This only sets the flag; derived classes must check IsBindingSuspended in their
            // setters for the pause to take effect.
            IsBindingSuspended = true;
        }

        /// <summary>
        /// Resume binding of TwoWay properties
        /// </summary>
        public virtual void ResumeBinding()
        {
            IsBindingSuspended = false;
        }

        #endregion

        #region EVENT HANDLERS

        /// <summary>
        /// Handlers are stored on the helper rather than in a field here, so whatever the helper
        /// raises reaches subscribers of this object; add and remove must stay symmetric for
        /// unsubscribe to work.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedHelper.PropertyChanged += value;
            }
            remove
            {
                PropertyChangedHelper.PropertyChanged -= value;
            }
        }

        #endregion
    }
}
