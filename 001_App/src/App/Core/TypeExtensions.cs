namespace App.Core {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using Algorithms;

    /// <summary>
    /// Reflection helpers for type checks, attribute lookup and instance creation.
    /// </summary>
    public static class TypeExtensions
    {
        /// <summary>
        /// Keyed by the closed type actually constructed, so each generic instantiation gets its
        /// own factory.
        /// </summary>
        private static readonly Dictionary<Type, Func<object[], object>> ConstructorCache = new Dictionary<Type,Func<object[],object>>() ;

        /// <summary>
        /// Indicates whether the current Type implements / is instance of the specified interface / base type.
        /// </summary>
        /// <param name="type">The current type.</param>
        /// <param name="check">The interface / base type to check.
        /// If the check is an open generic type definition, the check succeeds when the current type
        /// implements any interface constructed from it.</param>
        /// <returns>True if the current Type implements / is instance of the specified interface / base type.</returns>
        public static bool IsAssignableTo(this Type type, Type check)
        {
            // IsAssignableFrom never matches an open definition such as IList<>, so interfaces are
            // compared by their generic definition instead. Only interfaces are compared here; an
            // open generic base class does not match.
            if ( check.IsGenericTypeDefinition && check.IsGenericType )
            {
                return Enumerables.a( type.GetInterfaces(), candidate => candidate.IsGenericType && candidate.GetGenericTypeDefinition() == check );
            }
            
            return check.IsAssignableFrom( type );
        }

        /// <summary>
        /// Only non-public instance methods are looked up; a public method with this name is not
        /// found.
        /// </summary>
        public static object InvokeMethod( string methodName, object target, params object[] args ) {
            return target.GetType().GetMethod( methodName, BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( target, args );
        }

        /// <summary>
        /// Returns ancestors nearest first, without the type itself and without System.Object. For
        /// C : B : A this gives [B, A]; an interface, whose BaseType is null, gives an empty list.
        /// </summary>
        public static ReadOnlyCollection<Type> GetBaseTypes( Type type ) {
            var result = new List<Type>();
            Type ancestor = type;
            
            while ( ancestor.BaseType != null && ancestor.BaseType != typeof(object) ) {
                ancestor = ancestor.BaseType;
                
                if ( ancestor != type ) {
                    result.Add( ancestor );
                }
            }
            
            return result.AsReadOnly();
        }

        /// <summary>
        /// Return an enumerable of all types in the container assembly that have the provided namespace.
        /// </summary>
        public static IEnumerable<Type> GetTypesInNamespace(Assembly assembly, String nameSpace) {
            // The namespace match is ordinal and case-sensitive; types in the global namespace
            // have a null Namespace.
            return Enumerables.H( assembly.GetTypes(), candidate => string.Equals( candidate.Namespace, nameSpace, StringComparison.Ordinal ) );
        }

        /// <summary>
        /// Attempts to get the given attribute on the given member.
        /// Returns null if the attribute could not be found.
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="member"></param>
        /// <returns>The attribute. Null if member does not have attribute.</returns>
        public static TAttribute GetAttribute<TAttribute>( MemberInfo member ) where TAttribute : Attribute {
            // Inherited attributes are not considered because inherit is false.
            return Enumerables.D<object>( member.GetCustomAttributes( typeof( TAttribute ), false ) ) as TAttribute;
        }
        
        /// <summary>
        /// Attempts to get the given attribute on the given type.
        /// Returns null if the attribute could not be found.
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <returns>The attribute. Null if type does not have attribute.</returns>
        public static TAttribute GetTypeAttribute<TAttribute>( Type type ) where TAttribute : Attribute {
            return Enumerables.D<object>( type.GetCustomAttributes( typeof( TAttribute ), false ) ) as TAttribute;
        }

        /// <summary>
        /// Attempts to get the given attribute on the given enum value.
        /// Returns null if the attribute could not be found.
        /// </summary>
        /// <typeparam name="TAttribute">The attribute type</typeparam>
        /// <param name="value">The object to introspect for the attribute type</param>
        /// <returns>The attribute. Null if member does not have attribute.</returns>
        public static TAttribute GetEnumAttribute<TAttribute>( Enum value ) where TAttribute : Attribute {
            var type = value.GetType();
            // The field is found by the value's name, so the value must be a single declared
            // member; a combined flags value has no field of that name.
            var memInfo = type.GetField( value.ToString() );            
            return Enumerables.D<object>( memInfo.GetCustomAttributes( typeof (TAttribute), false ) ) as TAttribute;
        }

        /// <summary>
        /// Attempts to get the given attributes on the given type.
        /// </summary>
        /// <typeparam name="TAttribute"></typeparam>
        /// <param name="type"></param>
        /// <returns>An empty array, or the array of attributes</returns>
        public static TAttribute[] GetAttributes<TAttribute>( Type type ) where TAttribute : Attribute {
            // The runtime returns an array typed as TAttribute[], so the as-cast yields it
            // directly, empty when nothing matches.
            return type.GetCustomAttributes( typeof( TAttribute ), false ) as TAttribute[];
        }

        /// <param name="type">The type to create.</param>
        /// <param name="typeParameters">The generic type parameters</param>
        /// <param name="constructorParameters">The parameters to provide to the type's constructor.</param>
        /// <returns>The created type.</returns>
        public static object CreateInstance(Type type, Type[] typeParameters = null, params Object[] constructorParameters) {
            try
            {
                Func<object[], object> constructorFactory;
                var targetType = type;
                
                if ( typeParameters != null )
                {
                    targetType = type.MakeGenericType( typeParameters );
                }
                
                if ( ConstructorCache.TryGetValue( targetType, out constructorFactory ) )
                {
                    return constructorFactory( constructorParameters );
                }
                
                // With no arguments the nonPublic overload also reaches a private parameterless
                // constructor; with arguments only public constructors match.
                constructorFactory = args => args.Length != 0
                    ? Activator.CreateInstance( targetType, args )
                    : Activator.CreateInstance( targetType, true );
                ConstructorCache.Add( targetType, constructorFactory );
                return constructorFactory( constructorParameters );
            }
            catch ( Exception e )
            {
                // Every failure, including one thrown by the constructor, is rethrown with the
                // type's names, and the cause is kept as the inner exception.
                throw new Exception( String.Format( CultureInfo.InvariantCulture, Text2.Messages2.dm(), type.FullName, type.AssemblyQualifiedName ), e );
            }
        }

        public delegate object CtorInvoker( params object[] args ); 

        /// <summary>
        /// Compiles a delegate once so later calls avoid per-call reflection. The args array needs
        /// at least one element per constructor parameter; extra elements are ignored.
        /// </summary>
        public static CtorInvoker CompileConstructor( ConstructorInfo constructor ) {
    		var ctorParams   = constructor.GetParameters();
    		var argsParam    = Expression.Parameter( typeof( object[] ), Text2.Messages2.dN() );
    		var argsExpressions = new Expression[ctorParams.Length];
    		
    		for ( int i = 0; i < ctorParams.Length; i++ )
    		{
    			var indexedParamterExpression = Expression.Constant( i );
    			
    			Type paramType   = ctorParams[i].ParameterType;
    			Expression paramAccessorExp = Expression.ArrayIndex( argsParam, indexedParamterExpression );
    			// Convert unboxes value-type arguments and casts reference arguments, so an
    			// element of the wrong type fails when the delegate runs.
    			Expression paramCastExp = Expression.Convert( paramAccessorExp, paramType );
    			
    			argsExpressions[i] = paramCastExp;
    		}
    		
    		var newExpression  = Expression.New( constructor, argsExpressions );	
    	    var exp            = Expression.Lambda( typeof( CtorInvoker ), newExpression, argsParam );
    		var creator        = (CtorInvoker)exp.Compile();
    			
    		return creator;
        }

        /// <summary>
        /// Get an IDictionary containing all readable properties and values of the given object instance.
        /// </summary>
        /// <param name="anonymousObject">The object instance to inspect</param>
        /// <returns>IDictionary containing keys for each property name and their value</returns>
        public static IDictionary<string, object> ToDictionary( object anonymousObject ) {
            if ( anonymousObject == null )
                throw new ArgumentNullException( Text2.Messages2.dn() );
            
            var properties = anonymousObject.GetType().GetProperties( BindingFlags.Public | BindingFlags.Instance );
            var values = new SynchronizedDictionary<string, object>( properties.Length );
            
            foreach ( var property in properties ) {
                if ( !property.CanRead )
                    continue;
                
                // Only a public getter is returned, so a property with a non-public get accessor
                // is skipped even though CanRead is true.
                var getMethod = property.GetGetMethod( false );
                
                if ( getMethod == null )
                    continue;
                
                try {
                    // Indexers are also returned by GetProperties; reading one with a null index
                    // throws and it is skipped below.
                    values.Add( property.Name, property.GetValue( anonymousObject, null ) );
                } catch {
                    // Properties that throw when read are skipped.
                }
            }
            
            return values;
        }
    }
}
