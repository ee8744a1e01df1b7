using System;
using System.Runtime.CompilerServices;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Interop;
using Microsoft.UI.Xaml.Markup;
using Microsoft.UI.Xaml.Media;

namespace EvviNo.IntelligentHub.App.WinUI.EvviNo_IntelligentHub_App_WinUI_XamlTypeInfo
{
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.UI.Xaml.Markup.Compiler"," 3.0.0.2410")]
    internal partial class XamlTypeInfoProvider
    {
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> _otherProviders;
        private global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider> OtherProviders
        {
            get
            {
                if (_otherProviders == null)
                {
                    _otherProviders = new global::System.Collections.Generic.List<global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider>();
                    global::Microsoft.UI.Xaml.Markup.IXamlMetadataProvider p;
                    p = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Core_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_DataGrid_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Input_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Layout_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Markdown_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::CommunityToolkit.WinUI.UI.Controls.CommunityToolkit_WinUI_UI_Controls_Media_XamlTypeInfo.XamlMetaDataProvider();
                    _otherProviders.Add(p);
                    p = new global::Microsoft.UI.Xaml.XamlTypeInfo.XamlControlsXamlMetaDataProvider();
                    _otherProviders.Add(p);
                }
                return _otherProviders;
            }
        }

        private IXamlType CheckOtherMetadataProvidersForName(string typeName)
        {
            IXamlType xamlType = null;
            IXamlType incompleteXamlType = null;
            foreach (IXamlMetadataProvider p in OtherProviders)
            {
                xamlType = p.GetXamlType(typeName);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        incompleteXamlType = xamlType;
                    }
                }
            }
            return incompleteXamlType;
        }
        
        private IXamlType CheckOtherMetadataProvidersForType(global::System.Type type)
        {
            IXamlType xamlType = null;
            IXamlType incompleteXamlType = null;
            foreach (IXamlMetadataProvider p in OtherProviders)
            {
                xamlType = p.GetXamlType(type);
                if (xamlType != null)
                {
                    if (xamlType.IsConstructible)
                    {
                        return xamlType;
                    }
                    else
                    {
                        incompleteXamlType = xamlType;
                    }
                }
            }
            return incompleteXamlType;
        }
        private object get_0_XamlControlsResources_UseCompactResources(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.XamlControlsResources that = (global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance;
            return that.UseCompactResources;
       }
    
        private void set_0_XamlControlsResources_UseCompactResources(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.XamlControlsResources that = (global::Microsoft.UI.Xaml.Controls.XamlControlsResources)instance;
            that.UseCompactResources = (global::System.Boolean)Value;
        }

        private object get_1_Thickness_Left(object instance)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            return that.Left;
       }
    
        private void set_1_Thickness_Left(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Left = (global::System.Double)Value;
        }

        private object get_2_Thickness_Top(object instance)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            return that.Top;
       }
    
        private void set_2_Thickness_Top(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Top = (global::System.Double)Value;
        }

        private object get_3_Thickness_Right(object instance)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            return that.Right;
       }
    
        private void set_3_Thickness_Right(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Right = (global::System.Double)Value;
        }

        private object get_4_Thickness_Bottom(object instance)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            return that.Bottom;
       }
    
        private void set_4_Thickness_Bottom(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Thickness that = (global::Microsoft.UI.Xaml.Thickness)instance;
            that.Bottom = (global::System.Double)Value;
        }

        private object get_5_CornerRadius_TopLeft(object instance)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            return that.TopLeft;
       }
    
        private void set_5_CornerRadius_TopLeft(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            that.TopLeft = (global::System.Double)Value;
        }

        private object get_6_CornerRadius_TopRight(object instance)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            return that.TopRight;
       }
    
        private void set_6_CornerRadius_TopRight(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            that.TopRight = (global::System.Double)Value;
        }

        private object get_7_CornerRadius_BottomRight(object instance)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            return that.BottomRight;
       }
    
        private void set_7_CornerRadius_BottomRight(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            that.BottomRight = (global::System.Double)Value;
        }

        private object get_8_CornerRadius_BottomLeft(object instance)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            return that.BottomLeft;
       }
    
        private void set_8_CornerRadius_BottomLeft(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.CornerRadius that = (global::Microsoft.UI.Xaml.CornerRadius)instance;
            that.BottomLeft = (global::System.Double)Value;
        }

        private object get_9_WebView2_CanGoBack(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.CanGoBack;
       }
    
        private void set_9_WebView2_CanGoBack(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.CanGoBack = (global::System.Boolean)Value;
        }

        private object get_10_WebView2_CanGoForward(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.CanGoForward;
       }
    
        private void set_10_WebView2_CanGoForward(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.CanGoForward = (global::System.Boolean)Value;
        }

        private object get_11_WebView2_CoreWebView2(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.CoreWebView2;
       }
    
        private object get_12_WebView2_DefaultBackgroundColor(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.DefaultBackgroundColor;
       }
    
        private void set_12_WebView2_DefaultBackgroundColor(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.DefaultBackgroundColor = (global::Windows.UI.Color)Value;
        }

        private object get_13_WebView2_Source(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            return that.Source;
       }
    
        private void set_13_WebView2_Source(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.WebView2 that = (global::Microsoft.UI.Xaml.Controls.WebView2)instance;
            that.Source = (global::System.Uri)Value;
        }

        private object get_14_AcceptedEulaDetailDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AcceptedEulaDetailDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AcceptedEulaDetailDialog)instance;
            return that.Task;
       }
    
        private object get_15_PersonPicture_ProfilePicture(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.ProfilePicture;
       }
    
        private void set_15_PersonPicture_ProfilePicture(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.ProfilePicture = (global::Microsoft.UI.Xaml.Media.ImageSource)Value;
        }

        private object get_16_PersonPicture_DisplayName(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.DisplayName;
       }
    
        private void set_16_PersonPicture_DisplayName(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.DisplayName = (global::System.String)Value;
        }

        private object get_17_PersonPicture_BadgeGlyph(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.BadgeGlyph;
       }
    
        private void set_17_PersonPicture_BadgeGlyph(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.BadgeGlyph = (global::System.String)Value;
        }

        private object get_18_PersonPicture_BadgeImageSource(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.BadgeImageSource;
       }
    
        private void set_18_PersonPicture_BadgeImageSource(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.BadgeImageSource = (global::Microsoft.UI.Xaml.Media.ImageSource)Value;
        }

        private object get_19_PersonPicture_BadgeNumber(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.BadgeNumber;
       }
    
        private void set_19_PersonPicture_BadgeNumber(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.BadgeNumber = (global::System.Int32)Value;
        }

        private object get_20_PersonPicture_BadgeText(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.BadgeText;
       }
    
        private void set_20_PersonPicture_BadgeText(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.BadgeText = (global::System.String)Value;
        }

        private object get_21_PersonPicture_Contact(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.Contact;
       }
    
        private void set_21_PersonPicture_Contact(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.Contact = (global::Windows.ApplicationModel.Contacts.Contact)Value;
        }

        private object get_22_PersonPicture_Initials(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.Initials;
       }
    
        private void set_22_PersonPicture_Initials(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.Initials = (global::System.String)Value;
        }

        private object get_23_PersonPicture_IsGroup(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.IsGroup;
       }
    
        private void set_23_PersonPicture_IsGroup(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.IsGroup = (global::System.Boolean)Value;
        }

        private object get_24_PersonPicture_PreferSmallImage(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.PreferSmallImage;
       }
    
        private void set_24_PersonPicture_PreferSmallImage(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            that.PreferSmallImage = (global::System.Boolean)Value;
        }

        private object get_25_PersonPicture_TemplateSettings(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.PersonPicture that = (global::Microsoft.UI.Xaml.Controls.PersonPicture)instance;
            return that.TemplateSettings;
       }
    
        private object get_26_AddNewDeviceContentDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AddNewDeviceContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AddNewDeviceContentDialog)instance;
            return that.Task;
       }
    
        private object get_27_AddNewDeviceContentDialog_ViewModel(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AddNewDeviceContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AddNewDeviceContentDialog)instance;
            return that.ViewModel;
       }
    
        private void set_27_AddNewDeviceContentDialog_ViewModel(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AddNewDeviceContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AddNewDeviceContentDialog)instance;
            that.ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.Native.AddNewDeviceContentDialogViewModel)Value;
        }

        private object get_28_AppActionDialog_AppName(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            return that.AppName;
       }
    
        private void set_28_AppActionDialog_AppName(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            that.AppName = (global::System.String)Value;
        }

        private object get_29_AppActionDialog_AppSize(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            return that.AppSize;
       }
    
        private void set_29_AppActionDialog_AppSize(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            that.AppSize = (global::System.String)Value;
        }

        private object get_30_AppActionDialog_IsInstall(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            return that.IsInstall;
       }
    
        private void set_30_AppActionDialog_IsInstall(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            that.IsInstall = (global::System.Boolean)Value;
        }

        private object get_31_AppActionDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog)instance;
            return that.Task;
       }
    
        private object get_32_AppActionEulaDialog_EulaMessage(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog)instance;
            return that.EulaMessage;
       }
    
        private void set_32_AppActionEulaDialog_EulaMessage(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog)instance;
            that.EulaMessage = (global::System.String)Value;
        }

        private object get_33_AppActionEulaDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog)instance;
            return that.Task;
       }
    
        private object get_34_AppApprovalDialog_AppName(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppApprovalDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppApprovalDialog)instance;
            return that.AppName;
       }
    
        private void set_34_AppApprovalDialog_AppName(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppApprovalDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppApprovalDialog)instance;
            that.AppName = (global::System.String)Value;
        }

        private object get_35_AppApprovalDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppApprovalDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppApprovalDialog)instance;
            return that.Task;
       }
    
        private object get_36_AppEulaContentDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppEulaContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppEulaContentDialog)instance;
            return that.Task;
       }
    
        private object get_37_AppMultipleEulaDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppMultipleEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppMultipleEulaDialog)instance;
            return that.Task;
       }
    
        private object get_38_AppMultipleEulaDialog_SelectedEula(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppMultipleEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppMultipleEulaDialog)instance;
            return that.SelectedEula;
       }
    
        private object get_39_ChangeMfaDeviceContentDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.ChangeMfaDeviceContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.ChangeMfaDeviceContentDialog)instance;
            return that.Task;
       }
    
        private object get_40_NumberBox_Minimum(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Minimum;
       }
    
        private void set_40_NumberBox_Minimum(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Minimum = (global::System.Double)Value;
        }

        private object get_41_NumberBox_Maximum(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Maximum;
       }
    
        private void set_41_NumberBox_Maximum(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Maximum = (global::System.Double)Value;
        }

        private object get_42_NumberBox_Value(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Value;
       }
    
        private void set_42_NumberBox_Value(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Value = (global::System.Double)Value;
        }

        private object get_43_NumberBox_SpinButtonPlacementMode(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SpinButtonPlacementMode;
       }
    
        private void set_43_NumberBox_SpinButtonPlacementMode(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SpinButtonPlacementMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode)Value;
        }

        private object get_44_NumberBox_SmallChange(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SmallChange;
       }
    
        private void set_44_NumberBox_SmallChange(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SmallChange = (global::System.Double)Value;
        }

        private object get_45_NumberBox_Text(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Text;
       }
    
        private void set_45_NumberBox_Text(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Text = (global::System.String)Value;
        }

        private object get_46_NumberBox_LargeChange(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.LargeChange;
       }
    
        private void set_46_NumberBox_LargeChange(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.LargeChange = (global::System.Double)Value;
        }

        private object get_47_NumberBox_AcceptsExpression(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.AcceptsExpression;
       }
    
        private void set_47_NumberBox_AcceptsExpression(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.AcceptsExpression = (global::System.Boolean)Value;
        }

        private object get_48_NumberBox_Description(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Description;
       }
    
        private void set_48_NumberBox_Description(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Description = (global::System.Object)Value;
        }

        private object get_49_NumberBox_Header(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.Header;
       }
    
        private void set_49_NumberBox_Header(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.Header = (global::System.Object)Value;
        }

        private object get_50_NumberBox_HeaderTemplate(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.HeaderTemplate;
       }
    
        private void set_50_NumberBox_HeaderTemplate(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }

        private object get_51_NumberBox_IsWrapEnabled(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.IsWrapEnabled;
       }
    
        private void set_51_NumberBox_IsWrapEnabled(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.IsWrapEnabled = (global::System.Boolean)Value;
        }

        private object get_52_NumberBox_NumberFormatter(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.NumberFormatter;
       }
    
        private void set_52_NumberBox_NumberFormatter(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.NumberFormatter = (global::Windows.Globalization.NumberFormatting.INumberFormatter2)Value;
        }

        private object get_53_NumberBox_PlaceholderText(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.PlaceholderText;
       }
    
        private void set_53_NumberBox_PlaceholderText(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.PlaceholderText = (global::System.String)Value;
        }

        private object get_54_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.PreventKeyboardDisplayOnProgrammaticFocus;
       }
    
        private void set_54_NumberBox_PreventKeyboardDisplayOnProgrammaticFocus(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.PreventKeyboardDisplayOnProgrammaticFocus = (global::System.Boolean)Value;
        }

        private object get_55_NumberBox_SelectionFlyout(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SelectionFlyout;
       }
    
        private void set_55_NumberBox_SelectionFlyout(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SelectionFlyout = (global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)Value;
        }

        private object get_56_NumberBox_SelectionHighlightColor(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.SelectionHighlightColor;
       }
    
        private void set_56_NumberBox_SelectionHighlightColor(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.SelectionHighlightColor = (global::Microsoft.UI.Xaml.Media.SolidColorBrush)Value;
        }

        private object get_57_NumberBox_TextReadingOrder(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.TextReadingOrder;
       }
    
        private void set_57_NumberBox_TextReadingOrder(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.TextReadingOrder = (global::Microsoft.UI.Xaml.TextReadingOrder)Value;
        }

        private object get_58_NumberBox_ValidationMode(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            return that.ValidationMode;
       }
    
        private void set_58_NumberBox_ValidationMode(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NumberBox that = (global::Microsoft.UI.Xaml.Controls.NumberBox)instance;
            that.ValidationMode = (global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode)Value;
        }

        private object get_59_DeviceActionConfirmationContentDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.DeviceActionConfirmationContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.DeviceActionConfirmationContentDialog)instance;
            return that.Task;
       }
    
        private object get_60_DeviceAttributesContentDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.DeviceAttributesContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.DeviceAttributesContentDialog)instance;
            return that.Task;
       }
    
        private object get_61_DeviceEulasDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.DeviceEulasDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.DeviceEulasDialog)instance;
            return that.Task;
       }
    
        private object get_62_BooleanToVisibilityConverter_IsNegative(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToVisibilityConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToVisibilityConverter)instance;
            return that.IsNegative;
       }
    
        private void set_62_BooleanToVisibilityConverter_IsNegative(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToVisibilityConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToVisibilityConverter)instance;
            that.IsNegative = (global::System.Boolean)Value;
        }

        private object get_63_EnrollmentEulaDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog)instance;
            return that.Task;
       }
    
        private object get_64_EnrollmentEulaDialog_ViewModel(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog)instance;
            return that.ViewModel;
       }
    
        private object get_65_EnrollmentEulaDialog_EulaContent(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog)instance;
            return that.EulaContent;
       }
    
        private void set_65_EnrollmentEulaDialog_EulaContent(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog)instance;
            that.EulaContent = (global::EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula.EnrollmentEulaContent)Value;
        }

        private object get_66_EnrollmentEulaDialog_CurrentDevice(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog)instance;
            return that.CurrentDevice;
       }
    
        private void set_66_EnrollmentEulaDialog_CurrentDevice(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog)instance;
            that.CurrentDevice = (global::EvviNo.IntelligentHub.App.Logic.Models.Support.MyDeviceTile)Value;
        }

        private object get_67_EulaErrorDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EulaErrorDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EulaErrorDialog)instance;
            return that.Task;
       }
    
        private object get_68_LaunchPasswordContentDialog_ViewModel(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.LaunchPasswordContentDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.LaunchPasswordContentDialog)instance;
            return that.ViewModel;
       }
    
        private object get_69_PendingAppActionEulaDialog_AppEulaInfo(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog)instance;
            return that.AppEulaInfo;
       }
    
        private void set_69_PendingAppActionEulaDialog_AppEulaInfo(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog)instance;
            that.AppEulaInfo = (global::EvviNo.IntelligentHub.Modules.Infra.Contract.Models.AppEulaInfo)Value;
        }

        private object get_70_PendingAppActionEulaDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog)instance;
            return that.Task;
       }
    
        private object get_71_PendingAppActionEulaDialog_ViewModel(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog)instance;
            return that.ViewModel;
       }
    
        private object get_72_PendingDeviceEulaDialog_Task(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingDeviceEulaDialog that = (global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingDeviceEulaDialog)instance;
            return that.Task;
       }
    
        private object get_73_DueDateToBackgroundConverter_OverdueBrush(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            return that.OverdueBrush;
       }
    
        private void set_73_DueDateToBackgroundConverter_OverdueBrush(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            that.OverdueBrush = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }

        private object get_74_DueDateToBackgroundConverter_TodayBrush(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            return that.TodayBrush;
       }
    
        private void set_74_DueDateToBackgroundConverter_TodayBrush(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            that.TodayBrush = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }

        private object get_75_DueDateToBackgroundConverter_TomorrowBrush(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            return that.TomorrowBrush;
       }
    
        private void set_75_DueDateToBackgroundConverter_TomorrowBrush(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            that.TomorrowBrush = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }

        private object get_76_DueDateToBackgroundConverter_NormalBrush(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            return that.NormalBrush;
       }
    
        private void set_76_DueDateToBackgroundConverter_NormalBrush(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter that = (global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter)instance;
            that.NormalBrush = (global::Microsoft.UI.Xaml.Media.Brush)Value;
        }

        private object get_77_SurveyControl_SurveyVisibility(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl)instance;
            return that.SurveyVisibility;
       }
    
        private void set_77_SurveyControl_SurveyVisibility(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl)instance;
            that.SurveyVisibility = (global::Microsoft.UI.Xaml.Visibility)Value;
        }

        private object get_78_SurveyControl_IsCloseIconVisible(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl)instance;
            return that.IsCloseIconVisible;
       }
    
        private void set_78_SurveyControl_IsCloseIconVisible(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl)instance;
            that.IsCloseIconVisible = (global::System.Boolean)Value;
        }

        private object get_79_SurveyControl_CloseCommand(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl)instance;
            return that.CloseCommand;
       }
    
        private void set_79_SurveyControl_CloseCommand(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl)instance;
            that.CloseCommand = (global::System.Windows.Input.ICommand)Value;
        }
    }
}
