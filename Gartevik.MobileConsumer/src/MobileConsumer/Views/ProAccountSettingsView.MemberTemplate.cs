/*
 * Builds the visual for one member row of a list in the account settings page and returns it as a
 * Grid. The avatar sits in a 40-unit first column, and a stack of name, email and invitation
 * labels fills the rest. Most values come from bindings on the row's own data item. The tap
 * command is the exception: it comes from the BindingContext of a named page element, found by
 * x:Reference. Static, dynamic and translated values are each resolved through a service provider
 * that gives the markup extension its target object, its parent chain and the namespace prefixes.
 */
#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
#pragma warning disable CS0114 // Member hides inherited member; missing new keyword
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Gartevik.Controls;
using Gartevik.Core.Base;
using Gartevik.Core.Extensions;
using Gartevik.MobileConsumer.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Xaml.Internals;

namespace Gartevik.MobileConsumer.Views
{
    public partial class ProAccountSettingsView : ContentPageBase
    {
        private sealed partial class MemberTemplateLoader
        {
            /// <summary>
            /// Builds a fresh element tree each time it is called, so every row gets its own Grid,
            /// labels and recognizer with no shared state. It returns only after every child is
            /// attached and every binding is set. Each extension and element is created first and
            /// configured later, in document order, so objects referenced across steps (grid,
            /// stackLayout, nameScope) already exist when later steps need them.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ReferenceExtension referenceExtension = new ReferenceExtension();
                // Ties each object to a line and column in the page's markup for visual
                // diagnostics tooling. This affects neither layout nor binding, and each later
                // RegisterSourceInfo call does the same for its own object.
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(referenceExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 71);
                BindingExtension commandBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(commandBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 71);
                BindingExtension commandParameterBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(commandParameterBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 174);
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(tapGestureRecognizer, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 343, 50);
                StaticResourceExtension staticResourceExtension = new StaticResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(staticResourceExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 345, 61);
                BindingExtension avatarTextBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(avatarTextBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 345, 61);
                BindingExtension avatarIsVisibleBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(avatarIsVisibleBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 346, 61);
                // The avatar comes from the community toolkit and is the only element here outside
                // Xamarin.Forms and the project's own libraries.
                Xamarin.CommunityToolkit.UI.Views.AvatarView avatarView = new Xamarin.CommunityToolkit.UI.Views.AvatarView();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(avatarView, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 345, 46);
                BindingExtension nameTextBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(nameTextBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 354, 56);
                BindingExtension nameIsVisibleBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(nameIsVisibleBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 354, 87);
                Label nameLabel = new Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(nameLabel, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 354, 50);
                BindingExtension emailTextBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(emailTextBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 355, 56);
                Label emailLabel = new Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(emailLabel, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 355, 50);
                // The invitation text comes from this translation extension, evaluated once below,
                // so its value is fixed when the row is built.
                TranslateExtension translateExtension = new TranslateExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(translateExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 56);
                BindingExtension invitationIsVisibleBindingExtension = new BindingExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(invitationIsVisibleBindingExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 129);
                // Unlike the static resource above, this one only yields a key. The label then
                // tracks that key, so later changes to the resource reach already built rows.
                DynamicResourceExtension dynamicResourceExtension = new DynamicResourceExtension();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(dynamicResourceExtension, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 164);
                Label invitationLabel = new Label();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(invitationLabel, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 356, 50);
                StackLayout stackLayout = new StackLayout();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(stackLayout, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 353, 46);
                // The Grid is the root of the row, the object returned to the caller, and the last
                // entry before parentValues in every target chain built below.
                Grid grid = new Grid();
                global::Xamarin.Forms.Xaml.Diagnostics.VisualDiagnostics.RegisterSourceInfo(grid, new global::System.Uri("Views\\ProAccountSettingsView.xaml" + ";assembly=" + "Gartevik.MobileConsumer", global::System.UriKind.RelativeOrAbsolute), 341, 42);
                // A new NameScope is attached to the root so name lookups made while building this
                // row have a scope to start from. It registers no names itself, so
                // proAccountSettingView must be found through the parent objects chained after the
                // grid.
                NameScope nameScope = new NameScope();
                NameScope.SetNameScope(grid, nameScope);
                // Two columns: a fixed 40-unit column for the avatar and a star column that takes
                // all remaining width for the labels.
                grid.SetValue(Grid.ColumnDefinitionsProperty, new ColumnDefinitionCollectionTypeConverter().ConvertFromInvariantString("40, *"));
                // The command is not on the row's data item, so the binding source is a page
                // element looked up by this name.
                referenceExtension.Name = "proAccountSettingView";
                ReferenceExtension referenceSource = referenceExtension;
                XamlServiceProvider sourceServiceProvider = new XamlServiceProvider();
                Type sourceValueTargetType = typeof(IProvideValueTarget);
                // The target chain runs innermost first: the extension being resolved, the object
                // that owns it, the row grid, and then parentValues copied from index 3 on. For
                // example, with two parent values the array holds five entries. The same four-step
                // pattern repeats for the converter, the translated text and the font size.
                int sourceParentCount = parentValues.Count();
                object[] sourceTargets = new object[sourceParentCount + 3];
                Array.Copy(parentValues, 0, sourceTargets, 3, sourceParentCount);
                sourceTargets[0] = commandBindingExtension;
                sourceTargets[1] = tapGestureRecognizer;
                sourceTargets[2] = grid;
                // The target property passed here is BindingExtension.Source as a reflected
                // PropertyInfo, because the reference fills a property of the binding extension,
                // not a bindable property of an element.
                SimpleValueTargetProvider sourceTargetProvider = new SimpleValueTargetProvider(sourceTargets, typeof(BindingExtension).GetRuntimeProperty("Source"), nameScope);
                sourceServiceProvider.Add(sourceValueTargetType, sourceTargetProvider);
                // The same provider also serves IReferenceProvider, which is what lets the
                // reference extension look up names along the chain of targets.
                sourceServiceProvider.Add(typeof(IReferenceProvider), sourceTargetProvider);
                Type sourceTypeResolverType = typeof(IXamlTypeResolver);
                // These prefixes mirror the page markup's declarations so the extension can
                // resolve prefixed type names. The block is rebuilt with identical entries for
                // each extension below.
                XmlNamespaceResolver sourceNamespaceResolver = new XmlNamespaceResolver();
                sourceNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                sourceNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                sourceNamespaceResolver.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                sourceNamespaceResolver.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                sourceNamespaceResolver.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                sourceNamespaceResolver.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                sourceNamespaceResolver.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                sourceNamespaceResolver.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                // Unprefixed clr-namespace entries such as vm resolve against the assembly that
                // contains this loader.
                sourceServiceProvider.Add(sourceTypeResolverType, new XamlTypeResolver(sourceNamespaceResolver, typeof(MemberTemplateLoader).GetTypeInfo().Assembly));
                // The line info lets a failed lookup report the position of this extension in the
                // markup.
                sourceServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(343, 71)));
                // If no element named proAccountSettingView is reachable from the chain, this call
                // fails and the row is not built.
                object commandSource = referenceSource.ProvideValue(sourceServiceProvider);
                commandBindingExtension.Source = commandSource;
                // The path walks from the referenced element into its BindingContext, so the
                // command is taken from the page's view model while the row itself binds to its
                // item.
                commandBindingExtension.Path = "BindingContext.CommandMemberTapped";
                BindingBase commandBinding = ((IMarkupExtension<BindingBase>)commandBindingExtension).ProvideValue(null);
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandBinding);
                // The path "." binds to the whole binding context, so the tapped row's data item
                // itself becomes the command parameter.
                commandParameterBindingExtension.Path = ".";
                BindingBase commandParameterBinding = ((IMarkupExtension<BindingBase>)commandParameterBindingExtension).ProvideValue(null);
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, commandParameterBinding);
                // The recognizer goes on the grid, so a tap anywhere in the row, on avatar or
                // labels, runs the command.
                grid.GestureRecognizers.Add(tapGestureRecognizer);
                // The converter is a static resource looked up by key along the parent chain when
                // the row is built. A missing key makes the ProvideValue call below fail.
                staticResourceExtension.Key = "TextToInitialConverter";
                StaticResourceExtension converterResource = staticResourceExtension;
                XamlServiceProvider converterServiceProvider = new XamlServiceProvider();
                Type converterValueTargetType = typeof(IProvideValueTarget);
                int converterParentCount = parentValues.Count();
                object[] converterTargets = new object[converterParentCount + 3];
                Array.Copy(parentValues, 0, converterTargets, 3, converterParentCount);
                converterTargets[0] = avatarTextBindingExtension;
                converterTargets[1] = avatarView;
                converterTargets[2] = grid;
                // The target property is BindingExtension.Converter, the property this resource
                // fills.
                SimpleValueTargetProvider converterTargetProvider = new SimpleValueTargetProvider(converterTargets, typeof(BindingExtension).GetRuntimeProperty("Converter"), nameScope);
                converterServiceProvider.Add(converterValueTargetType, converterTargetProvider);
                converterServiceProvider.Add(typeof(IReferenceProvider), converterTargetProvider);
                Type converterTypeResolverType = typeof(IXamlTypeResolver);
                XmlNamespaceResolver converterNamespaceResolver = new XmlNamespaceResolver();
                converterNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                converterNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                converterNamespaceResolver.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                converterNamespaceResolver.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                converterNamespaceResolver.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                converterNamespaceResolver.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                converterNamespaceResolver.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                converterNamespaceResolver.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                converterServiceProvider.Add(converterTypeResolverType, new XamlTypeResolver(converterNamespaceResolver, typeof(MemberTemplateLoader).GetTypeInfo().Assembly));
                converterServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(345, 61)));
                object textToInitialConverter = converterResource.ProvideValue(converterServiceProvider);
                // The explicit cast throws if the resource stored under this key is not an
                // IValueConverter.
                avatarTextBindingExtension.Converter = (IValueConverter)textToInitialConverter;
                // The avatar text is the consumer name passed through the converter, while the
                // name label below binds the same property without one.
                avatarTextBindingExtension.Path = "Consumer_Name";
                BindingBase avatarTextBinding = ((IMarkupExtension<BindingBase>)avatarTextBindingExtension).ProvideValue(null);
                avatarView.SetBinding(Xamarin.CommunityToolkit.UI.Views.AvatarView.TextProperty, avatarTextBinding);
                // Avatar and name label are both shown only when IsMember is true. Invitation rows
                // show the invitation label instead.
                avatarIsVisibleBindingExtension.Path = "IsMember";
                BindingBase avatarIsVisibleBinding = ((IMarkupExtension<BindingBase>)avatarIsVisibleBindingExtension).ProvideValue(null);
                avatarView.SetBinding(VisualElement.IsVisibleProperty, avatarIsVisibleBinding);
                // The size of 40 matches the width of the first grid column, and center options
                // keep it in the middle of that cell both ways.
                avatarView.SetValue(Xamarin.CommunityToolkit.UI.Views.AvatarView.SizeProperty, 40.0);
                avatarView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                avatarView.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                // No Grid.Column is set on the avatar, so it takes the default column 0.
                grid.Children.Add(avatarView);
                // The label stack goes in column 1, the star column.
                stackLayout.SetValue(Grid.ColumnProperty, 1);
                stackLayout.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                // Zero spacing stacks the labels with no gap between them.
                stackLayout.SetValue(StackLayout.SpacingProperty, 0.0);
                nameTextBindingExtension.Path = "Consumer_Name";
                BindingBase nameTextBinding = ((IMarkupExtension<BindingBase>)nameTextBindingExtension).ProvideValue(null);
                nameLabel.SetBinding(Label.TextProperty, nameTextBinding);
                nameIsVisibleBindingExtension.Path = "IsMember";
                BindingBase nameIsVisibleBinding = ((IMarkupExtension<BindingBase>)nameIsVisibleBindingExtension).ProvideValue(null);
                nameLabel.SetBinding(VisualElement.IsVisibleProperty, nameIsVisibleBinding);
                stackLayout.Children.Add(nameLabel);
                // The email label has no visibility binding, so it shows for both members and
                // invitations.
                emailTextBindingExtension.Path = "Consumer_Email";
                BindingBase emailTextBinding = ((IMarkupExtension<BindingBase>)emailTextBindingExtension).ProvideValue(null);
                emailLabel.SetBinding(Label.TextProperty, emailTextBinding);
                stackLayout.Children.Add(emailLabel);
                // The translation key is passed as Text, and the result replaces the label's text
                // once, not as a binding.
                translateExtension.Text = "LBL_InvitationSent";
                TranslateExtension translateSource = translateExtension;
                XamlServiceProvider invitationServiceProvider = new XamlServiceProvider();
                Type invitationValueTargetType = typeof(IProvideValueTarget);
                int invitationParentCount = parentValues.Count();
                object[] invitationTargets = new object[invitationParentCount + 3];
                Array.Copy(parentValues, 0, invitationTargets, 3, invitationParentCount);
                invitationTargets[0] = invitationLabel;
                invitationTargets[1] = stackLayout;
                invitationTargets[2] = grid;
                // Here the target property is the bindable Label.TextProperty on the label itself,
                // since the translated value is assigned straight to the label.
                SimpleValueTargetProvider invitationTargetProvider = new SimpleValueTargetProvider(invitationTargets, Label.TextProperty, nameScope);
                invitationServiceProvider.Add(invitationValueTargetType, invitationTargetProvider);
                invitationServiceProvider.Add(typeof(IReferenceProvider), invitationTargetProvider);
                Type invitationTypeResolverType = typeof(IXamlTypeResolver);
                XmlNamespaceResolver invitationNamespaceResolver = new XmlNamespaceResolver();
                invitationNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                invitationNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                invitationNamespaceResolver.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                invitationNamespaceResolver.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                invitationNamespaceResolver.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                invitationNamespaceResolver.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                invitationNamespaceResolver.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                invitationNamespaceResolver.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                invitationServiceProvider.Add(invitationTypeResolverType, new XamlTypeResolver(invitationNamespaceResolver, typeof(MemberTemplateLoader).GetTypeInfo().Assembly));
                invitationServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(356, 56)));
                object invitationText = translateSource.ProvideValue(invitationServiceProvider);
                // The cast accepts a string or null. Any other result type throws
                // InvalidCastException.
                invitationLabel.Text = (string)invitationText;
                // The converter turns the markup string into the FontAttributes value, making
                // invitation text italic.
                invitationLabel.SetValue(Label.FontAttributesProperty, new FontAttributesConverter().ConvertFromInvariantString("Italic"));
                // The invitation label is visible only when the item's IsInvitation is true, the
                // counterpart of the IsMember bindings above.
                invitationIsVisibleBindingExtension.Path = "IsInvitation";
                BindingBase invitationIsVisibleBinding = ((IMarkupExtension<BindingBase>)invitationIsVisibleBindingExtension).ProvideValue(null);
                invitationLabel.SetBinding(VisualElement.IsVisibleProperty, invitationIsVisibleBinding);
                // The font size comes from the LittleSize resource and follows it at run time.
                dynamicResourceExtension.Key = "LittleSize";
                DynamicResourceExtension fontSizeResource = dynamicResourceExtension;
                XamlServiceProvider fontSizeServiceProvider = new XamlServiceProvider();
                Type fontSizeValueTargetType = typeof(IProvideValueTarget);
                int fontSizeParentCount = parentValues.Count();
                object[] fontSizeTargets = new object[fontSizeParentCount + 3];
                Array.Copy(parentValues, 0, fontSizeTargets, 3, fontSizeParentCount);
                fontSizeTargets[0] = invitationLabel;
                fontSizeTargets[1] = stackLayout;
                fontSizeTargets[2] = grid;
                // The target is Label.FontSizeProperty, the property that will track the resource.
                SimpleValueTargetProvider fontSizeTargetProvider = new SimpleValueTargetProvider(fontSizeTargets, Label.FontSizeProperty, nameScope);
                fontSizeServiceProvider.Add(fontSizeValueTargetType, fontSizeTargetProvider);
                fontSizeServiceProvider.Add(typeof(IReferenceProvider), fontSizeTargetProvider);
                Type fontSizeTypeResolverType = typeof(IXamlTypeResolver);
                XmlNamespaceResolver fontSizeNamespaceResolver = new XmlNamespaceResolver();
                fontSizeNamespaceResolver.Add("", "http://xamarin.com/schemas/2014/forms");
                fontSizeNamespaceResolver.Add("x", "http://schemas.microsoft.com/winfx/2009/xaml");
                fontSizeNamespaceResolver.Add("base", "clr-namespace:Gartevik.Core.Base;assembly=Gartevik.Core");
                fontSizeNamespaceResolver.Add("extensions", "clr-namespace:Gartevik.Core.Extensions;assembly=Gartevik.Core");
                fontSizeNamespaceResolver.Add("converters", "clr-namespace:Gartevik.Controls.Converters;assembly=Gartevik.Controls");
                fontSizeNamespaceResolver.Add("xct", "http://xamarin.com/schemas/2020/toolkit");
                fontSizeNamespaceResolver.Add("controls", "clr-namespace:Gartevik.Controls;assembly=Gartevik.Controls");
                fontSizeNamespaceResolver.Add("vm", "clr-namespace:Gartevik.MobileConsumer.ViewModels");
                fontSizeServiceProvider.Add(fontSizeTypeResolverType, new XamlTypeResolver(fontSizeNamespaceResolver, typeof(MemberTemplateLoader).GetTypeInfo().Assembly));
                fontSizeServiceProvider.Add(typeof(IXmlLineInfoProvider), new XmlLineInfoProvider(new XmlLineInfo(356, 164)));
                Xamarin.Forms.Internals.DynamicResource fontSizeDynamicResource = ((IMarkupExtension<Xamarin.Forms.Internals.DynamicResource>)fontSizeResource).ProvideValue(fontSizeServiceProvider);
                ((IDynamicResourceHandler)invitationLabel).SetDynamicResource(Label.FontSizeProperty, fontSizeDynamicResource.Key);
                // The invitation label is added last, so it renders below the name and email
                // labels.
                stackLayout.Children.Add(invitationLabel);
                // The stack joins the grid only after all three labels are in it, so the returned
                // tree is complete.
                grid.Children.Add(stackLayout);
                return grid;
            }
        }
    }
}
