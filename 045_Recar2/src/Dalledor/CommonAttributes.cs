#define JETBRAINS_ANNOTATIONS

using System;
using System.Diagnostics;

// ReSharper disable InconsistentNaming

namespace Dalledor
{
    #region Pure Code Attributes

    /// <summary>
    /// Indicates that the value of marked element could never be <c>null</c>.
    /// </summary>
    /// <example><code>
    /// [NotNull]
    /// public object Foo() {
    ///   return null; // Warning: Possible 'null' assignment
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.All)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class NotNullAttribute : Attribute {}

    /// <summary>
    /// Indicates that the execution of the method parameter
    /// conditional on the parameter value.
    /// </summary>
    /// <example><code>
    /// public void Test([AssertionCondition(AssertionConditionType.IS_NOT_NULL)] object o) {
    ///   if (o == null) // Pay attention! Alias of value true means that the parameter 'o' is NOT NULL!
    ///   {
    ///     return;
    ///   }
    /// }
    /// </code></example>
    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AssertionConditionAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="AssertionConditionAttribute" />.
        /// </summary>
        public AssertionConditionAttribute(AssertionConditionType conditionType)
        {
            // The condition type is stored as given and never checked. Every attribute class in
            // this file is marked Conditional on JETBRAINS_ANNOTATIONS. The compiler therefore
            // keeps a use of one of them only in source files where that symbol is defined, and
            // the define at the top of this file covers this file alone.
            ConditionType = conditionType;
        }

        /// <summary>
        /// Gets the condition type.
        /// </summary>
        public AssertionConditionType ConditionType { get; private set; }
    }

    /// <summary>
    /// Specifies that the method terminates program execution when returns specified value(s).<br />
    /// </summary>
    /// 
    /// <examples><para>The method throws an exception by default:</para>
    /// <code>
    /// [ContractAnnotation("=> halt")]
    /// public void TerminationMethod()
    /// {
    ///   // . . . .
    ///   throw new Exception();
    /// }
    /// 
    /// void Foo(string str)
    /// {
    ///   if (str == null)
    ///     TerminationMethod();
    ///   
    ///   // At this point str is not null.
    ///   var x = str.ToString(); // No warning.
    /// 
    ///   if (str.Length > 5)
    ///     TerminationMethod();
    ///   
    ///   throw new InvalidOperationException()
    /// }
    /// </code>
    /// </examples>
    [Obsolete("Use [ContractAnnotation('=> halt')] instead")]
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class TerminatesProgramAttribute : Attribute {}

    /// <summary>
    /// Indicates that the marked method build LINQ-like query from its argument and could be optimized using
    /// Query Analyzer.
    /// </summary>
    /// 
    /// <examples><para>The method has to get an enumerable as an argument:</para>
    /// <code>
    /// // The tunneled method.
    /// [LinqTunnel]
    /// public static IEnumerable&lt;T&gt; Foo&lt;T&gt;([NoEnumeration] IEnumerable&lt;T&gt; source)
    /// {
    ///   // Work with the source only here.
    ///   return ((IList&lt;T&gt;) source)
    ///     .Select(x => x)
    ///     .Select(x => x);
    /// }
    /// 
    /// // Query Analyzer detects the query and removes its tail.
    /// var collection = Enumerable.Range(1, 10).ToList();
    /// var tunneledQueryHead = foo(collection).Select(x => x);
    /// </code>
    /// </examples>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class LinqTunnelAttribute : Attribute {}

    /// <summary>
    /// Indicates that the marked parameter should not be enumerated.
    /// </summary>
    /// 
    /// <remarks><para>If the parameter is <see cref="System.Linq.IQueryable{T}"/> and the marked
    /// method is <see cref="LinqTunnelAttribute">tunneling</see>, Query Analyzer will ignore these methods in its
    /// queries pattern matching.</para></remarks>
    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class NoEnumerationAttribute : Attribute {}

    #endregion

    #region XAML Support Attributes

    /// <summary>
    /// Indicates that the marked parameter is a regular expression pattern.
    /// </summary>
    /// 
    /// <remarks>Allows ReSharper to provide a code completion and the syntax analysis
    /// when using PatternEditor.</remarks>
    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RegexPatternAttribute : Attribute {}

    /// <summary>
    /// Prevents the Member Reordering feature from tossing members of the marked class.
    /// </summary>
    /// 
    /// <remarks><para>The attribute must be mentioned in your member reordering patterns.</para></remarks>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class NoReorderAttribute : Attribute {}

    /// <summary>
    /// XAML attribute. Indicates the type that has <c>ItemsSource</c> property and should be treated
    /// as <c>ItemsControl</c>-derived type, to enable inner items <c>DataContext</c> type resolve.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class XamlItemsControlAttribute : Attribute {}

    /// <summary>
    /// XAML attribute. Indicates the property of some <c>BindingBase</c>-derived type, that
    /// is used to bind some item of <c>ItemsControl</c>-derived type. This annotation will
    /// enable the <c>DataContext</c> type resolve for XAML bindings for such properties.
    /// </summary>
    /// 
    /// <remarks>Property should have the tree ancestor of the <c>ItemsControl</c> type.</remarks>
    [AttributeUsage(AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class XamlItemBindingOfItemsControlAttribute : Attribute {}

    /// <summary>
    /// ASP.NET attribute. Specifies the control type of a child tag with the given tag name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AspChildControlTypeAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="AspChildControlTypeAttribute"/>.
        /// </summary>
        public AspChildControlTypeAttribute([NotNull] string tagName, [NotNull] Type controlType)
        {
            // No null check is made here. The [NotNull] marks on the parameters only guide static
            // analysis and throw nothing at run time, so a null argument is stored as it is. Those
            // marks are kept in metadata only because the symbol is defined at the top of this
            // file.
            TagName = tagName;
            // The setters are private, so both values are fixed once the attribute is built.
            // AllowMultiple lets a single class carry several of these attributes, each holding
            // its own tag name and control type.
            ControlType = controlType;
        }

        /// <summary>
        /// Gets the tag name.
        /// </summary>
        [NotNull] public string TagName { get; private set; }

        /// <summary>
        /// Gets the control type.
        /// </summary>
        [NotNull] public Type ControlType { get; private set; }
    }

    /// <summary>
    /// ASP.NET attribute. Indicates that a parameter specifies a form control or HTML attribute name.
    /// </summary>
    /// 
    /// <remarks>Only the <c>Methosd</c> and <c>Properties</c> are actually allowed.
    /// They represent the attribute values.</remarks>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AspDataFieldAttribute : Attribute {}

    /// <summary>
    /// ASP.NET attribute. Indicates that a parameter specifies a semicolon-separated form control or
    /// HTML attribute names.
    /// </summary>
    /// 
    /// <remarks>Only the <c>Methods</c> and <c>Properties</c> are actually allowed.
    /// They represent the attribute values.</remarks>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AspDataFieldsAttribute : Attribute {}

    /// <summary>
    /// ASP.NET attribute. It is similar with [AspTypeProperty] attribute, so there's no difference
    /// if you use this attribute or a combination of [TypeConverter(typeof(TypeNameConverter)] and [AspDataField].
    /// </summary>
    /// 
    /// <remarks><para>Indicates that a property specifies a java script method or ID name. This allows
    /// ASP.NET plugin to resolve references for these methods.</para></remarks>
    [AttributeUsage(AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AspMethodPropertyAttribute : Attribute {}

    /// <summary>
    /// ASP.NET MVC attribute. Indicates that the attribute must specified in Actions called by routing table.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AspRequiredAttributeAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="AspRequiredAttributeAttribute"/>.
        /// </summary>
        public AspRequiredAttributeAttribute([NotNull] string attribute)
        {
            // Stored without validation. Because the class allows multiple applications, each
            // required attribute name lives in its own instance, not in a combined list.
            Attribute = attribute;
        }

        /// <summary>
        /// Gets the attribute name.
        /// </summary>
        [NotNull]
        public string Attribute { get; private set; }
    }

    /// <summary>
    /// ASP.NET attribute. Indicates that the property specifies a component type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class AspTypePropertyAttribute : Attribute 
    {
        /// <summary>
        /// Gets a value indicating whether to create constructor references for the type.
        /// </summary>
        public bool CreateConstructorReferences { get; private set; }
        
        /// <summary>
        /// Initializes the <see cref="AspTypePropertyAttribute"/>.
        /// </summary>
        public AspTypePropertyAttribute(bool createConstructorReferences)
        {
            // The flag is only read back through the getter; this attribute class does nothing
            // else with it.
            CreateConstructorReferences = createConstructorReferences;
        }
    }

    /// <summary>
    /// ASP.NET Razor attribute. The namespace will be added to import statements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorImportNamespaceAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="RazorImportNamespaceAttribute"/>.
        /// </summary>
        public RazorImportNamespaceAttribute([NotNull] string name)
        {
            // With AllowMultiple on an assembly target, each namespace comes from its own
            // attribute instance. The name is kept exactly as passed, with no trimming and no null
            // check.
            Name = name;
        }

        /// <summary>
        /// Gets the namespace name.
        /// </summary>
        [NotNull]
        public string Name { get; private set; }
    }

    /// <summary>
    /// ASP.NET Razor attribute. This statement will be added to inject statements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorInjectionAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="RazorInjectionAttribute"/>.
        /// </summary>
        public RazorInjectionAttribute([NotNull] string type, [NotNull] string fieldName)
        {
            // The type name and the field name are kept as two separate strings rather than one
            // combined declaration, and neither is validated.
            Type = type;
            // The private setters keep this pair unchanged after construction.
            FieldName = fieldName;
        }

        /// <summary>
        /// Gets the injected declaration type.
        /// </summary>
        [NotNull]
        public string Type { get; private set; }

        /// <summary>
        /// Gets the injected declaration field name.
        /// </summary>
        [NotNull]
        public string FieldName { get; private set; }
    }

    /// <summary>
    /// ASP.NET Razor attribute. This directive will be added to the top of the generated class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorDirectiveAttribute : Attribute
    {
        /// <summary>
        /// Initializes the <see cref="RazorDirectiveAttribute"/>.
        /// </summary>
        public RazorDirectiveAttribute([NotNull] string directive)
        {
            // Stored verbatim. If the define at the top of the file is removed, the uses of these
            // attributes inside this file are dropped from metadata with no compile error.
            Directive = directive;
        }

        /// <summary>
        /// Gets the directive.
        /// </summary>
        [NotNull]
        public string Directive { get; private set; }
    }

    /// <summary>
    /// ASP.NET Razor attribute. Indicates method is a Razor section helper.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorHelperCommonAttribute : Attribute {}

    /// <summary>
    /// ASP.NET Razor attribute. Indicates property is specifying Layout to use for the Razor view or page.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorLayoutAttribute : Attribute {}

    /// <summary>
    /// ASP.NET Razor attribute. Indicates method is literal-output generator, i.e. output is want writer writes.
    /// If you apply this attribute to a method, analysis ignores Razor write actions to write literal output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorWriteLiteralMethodAttribute : Attribute {}

    /// <summary>
    /// ASP.NET Razor attribute. Indicates method is output-generator, i.e. its output is {} and should be
    /// considered when analyzing output.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorWriteMethodAttribute : Attribute {}

    /// <summary>
    /// ASP.NET Razor attribute. Indicates method parameter is parameter name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Parameter)]
    [Conditional("JETBRAINS_ANNOTATIONS")]
    internal sealed class RazorWriteMethodParameterAttribute : Attribute {}

    #endregion
}
