/*
 * Raises PropertyChanged with a name read from a lambda such as () => Title, so the raised name
 * follows the property when it is renamed.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Xamarin.Forms;

namespace Gartevik.Core.Base
{
    /// <summary>
    /// Extended Bindable Object Publisher
    /// </summary>
    public abstract class ExtendedBindableObject : BindableObject
    {        
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        #region Methods

        /// <summary>
        /// Get member info
        /// </summary>
        /// <param name="expression"></param>
        /// <returns></returns>
        private MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression member;

            var lambda = (LambdaExpression)expression;

            // The body is a UnaryExpression when the member access is wrapped in a conversion,
            // e.g. an int property passed where T is object.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                member = (MemberExpression)unaryExpression.Operand;
            }
            else
                member = (MemberExpression)lambda.Body;

            // A body that is neither form fails its cast with InvalidCastException.
            return member.Member;
        } 
        #endregion
    }
}
