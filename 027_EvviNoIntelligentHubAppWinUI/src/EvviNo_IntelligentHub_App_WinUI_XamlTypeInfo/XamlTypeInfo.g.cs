namespace EvviNo.IntelligentHub.App.WinUI.EvviNo_IntelligentHub_App_WinUI_XamlTypeInfo
{
    /// <summary>
    /// XamlTypeInfoProvider
    /// </summary>
    internal partial class XamlTypeInfoProvider
    {
        private global::Microsoft.UI.Xaml.Markup.IXamlType CreateXamlType(int typeIndex)
        {
            global::Microsoft.UI.Xaml.Markup.IXamlType xamlType = null;
            string typeName = _typeNameTable[typeIndex];
            global::System.Type userType = _typeTable[typeIndex];

            switch (typeIndex)
            {
            case 0:
                {
                    XamlUserType userType0 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.ResourceDictionary"));
                    userType0.Activator = Activate_0_XamlControlsResources;
                    userType0.DictionaryAdd = MapAdd_0_XamlControlsResources;
                    userType0.AddMemberName("UseCompactResources");
                    xamlType = userType0;
                }
                break;

            case 1:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 2:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 3:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 4:
                {
                    XamlUserType userType4 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userType4.AddMemberName("Left");
                    userType4.AddMemberName("Top");
                    userType4.AddMemberName("Right");
                    userType4.AddMemberName("Bottom");
                    xamlType = userType4;
                }
                break;

            case 5:
                {
                    XamlUserType userType5 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    xamlType = userType5;
                }
                break;

            case 6:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 7:
                {
                    XamlUserType userType7 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userType7.AddMemberName("TopLeft");
                    userType7.AddMemberName("TopRight");
                    userType7.AddMemberName("BottomRight");
                    userType7.AddMemberName("BottomLeft");
                    xamlType = userType7;
                }
                break;

            case 8:
                {
                    XamlUserType userType8 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userType8.Activator = Activate_8_WebView2;
                    userType8.AddMemberName("CanGoBack");
                    userType8.AddMemberName("CanGoForward");
                    userType8.AddMemberName("CoreWebView2");
                    userType8.AddMemberName("DefaultBackgroundColor");
                    userType8.AddMemberName("Source");
                    xamlType = userType8;
                }
                break;

            case 9:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 10:
                {
                    XamlUserType userType10 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType10.SetIsReturnTypeStub();
                    xamlType = userType10;
                }
                break;

            case 11:
                {
                    XamlUserType userType11 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userType11.SetIsReturnTypeStub();
                    xamlType = userType11;
                }
                break;

            case 12:
                {
                    XamlUserType userType12 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType12.SetIsReturnTypeStub();
                    xamlType = userType12;
                }
                break;

            case 13:
                {
                    XamlUserType userType13 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType13.AddMemberName("Task");
                    userType13.SetIsLocalType();
                    xamlType = userType13;
                }
                break;

            case 14:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 15:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 16:
                {
                    XamlUserType userType16 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Threading.Tasks.Task"));
                    userType16.SetIsReturnTypeStub();
                    xamlType = userType16;
                }
                break;

            case 17:
                {
                    XamlUserType userType17 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    xamlType = userType17;
                }
                break;

            case 18:
                {
                    XamlUserType userType18 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType18.Activator = Activate_18_PersonPicture;
                    userType18.AddMemberName("ProfilePicture");
                    userType18.AddMemberName("DisplayName");
                    userType18.AddMemberName("BadgeGlyph");
                    userType18.AddMemberName("BadgeImageSource");
                    userType18.AddMemberName("BadgeNumber");
                    userType18.AddMemberName("BadgeText");
                    userType18.AddMemberName("Contact");
                    userType18.AddMemberName("Initials");
                    userType18.AddMemberName("IsGroup");
                    userType18.AddMemberName("PreferSmallImage");
                    userType18.AddMemberName("TemplateSettings");
                    xamlType = userType18;
                }
                break;

            case 19:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 20:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 21:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 22:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 23:
                {
                    XamlUserType userType23 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType23.SetIsReturnTypeStub();
                    xamlType = userType23;
                }
                break;

            case 24:
                {
                    XamlUserType userType24 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType24.SetIsReturnTypeStub();
                    xamlType = userType24;
                }
                break;

            case 25:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 26:
                {
                    XamlUserType userType26 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType26.Activator = Activate_26_AccountsDialog;
                    userType26.SetIsLocalType();
                    xamlType = userType26;
                }
                break;

            case 27:
                {
                    XamlUserType userType27 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType27.AddMemberName("Task");
                    userType27.AddMemberName("ViewModel");
                    userType27.SetIsLocalType();
                    xamlType = userType27;
                }
                break;

            case 28:
                {
                    XamlUserType userType28 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType28.SetIsReturnTypeStub();
                    xamlType = userType28;
                }
                break;

            case 29:
                {
                    XamlUserType userType29 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    xamlType = userType29;
                }
                break;

            case 30:
                {
                    XamlUserType userType30 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType30.Activator = Activate_30_AppActionDialog;
                    userType30.AddMemberName("AppName");
                    userType30.AddMemberName("AppSize");
                    userType30.AddMemberName("IsInstall");
                    userType30.AddMemberName("Task");
                    userType30.SetIsLocalType();
                    xamlType = userType30;
                }
                break;

            case 31:
                {
                    XamlUserType userType31 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Threading.Tasks.Task"));
                    userType31.SetIsReturnTypeStub();
                    xamlType = userType31;
                }
                break;

            case 32:
                {
                    XamlUserType userType32 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType32.Activator = Activate_32_AppActionEulaDialog;
                    userType32.AddMemberName("EulaMessage");
                    userType32.AddMemberName("Task");
                    userType32.SetIsLocalType();
                    xamlType = userType32;
                }
                break;

            case 33:
                {
                    XamlUserType userType33 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType33.AddMemberName("AppName");
                    userType33.AddMemberName("Task");
                    userType33.SetIsLocalType();
                    xamlType = userType33;
                }
                break;

            case 34:
                {
                    XamlUserType userType34 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType34.Activator = Activate_34_AppEulaContentDialog;
                    userType34.AddMemberName("Task");
                    userType34.SetIsLocalType();
                    xamlType = userType34;
                }
                break;

            case 35:
                {
                    XamlUserType userType35 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType35.AddMemberName("Task");
                    userType35.AddMemberName("SelectedEula");
                    userType35.SetIsLocalType();
                    xamlType = userType35;
                }
                break;

            case 36:
                {
                    XamlUserType userType36 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType36.SetIsReturnTypeStub();
                    xamlType = userType36;
                }
                break;

            case 37:
                {
                    XamlUserType userType37 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType37.AddMemberName("Task");
                    userType37.SetIsLocalType();
                    xamlType = userType37;
                }
                break;

            case 38:
                {
                    XamlUserType userType38 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType38.Activator = Activate_38_NumberBox;
                    userType38.AddMemberName("Minimum");
                    userType38.AddMemberName("Maximum");
                    userType38.AddMemberName("Value");
                    userType38.AddMemberName("SpinButtonPlacementMode");
                    userType38.AddMemberName("SmallChange");
                    userType38.AddMemberName("Text");
                    userType38.AddMemberName("LargeChange");
                    userType38.AddMemberName("AcceptsExpression");
                    userType38.AddMemberName("Description");
                    userType38.AddMemberName("Header");
                    userType38.AddMemberName("HeaderTemplate");
                    userType38.AddMemberName("IsWrapEnabled");
                    userType38.AddMemberName("NumberFormatter");
                    userType38.AddMemberName("PlaceholderText");
                    userType38.AddMemberName("PreventKeyboardDisplayOnProgrammaticFocus");
                    userType38.AddMemberName("SelectionFlyout");
                    userType38.AddMemberName("SelectionHighlightColor");
                    userType38.AddMemberName("TextReadingOrder");
                    userType38.AddMemberName("ValidationMode");
                    xamlType = userType38;
                }
                break;

            case 39:
                {
                    XamlUserType userType39 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType39.AddEnumValue("Hidden", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Hidden);
                    userType39.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Compact);
                    userType39.AddEnumValue("Inline", global::Microsoft.UI.Xaml.Controls.NumberBoxSpinButtonPlacementMode.Inline);
                    xamlType = userType39;
                }
                break;

            case 40:
                {
                    XamlUserType userType40 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    xamlType = userType40;
                }
                break;

            case 41:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 42:
                {
                    XamlUserType userType42 =
                        new XamlUserType(this, typeName, userType, null);
                    userType42.SetIsReturnTypeStub();
                    xamlType = userType42;
                }
                break;

            case 43:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 44:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 45:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 46:
                {
                    XamlUserType userType46 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType46.AddEnumValue("InvalidInputOverwritten", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.InvalidInputOverwritten);
                    userType46.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NumberBoxValidationMode.Disabled);
                    xamlType = userType46;
                }
                break;

            case 47:
                {
                    XamlUserType userType47 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType47.AddMemberName("Task");
                    userType47.SetIsLocalType();
                    xamlType = userType47;
                }
                break;

            case 48:
                {
                    XamlUserType userType48 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType48.AddMemberName("Task");
                    userType48.SetIsLocalType();
                    xamlType = userType48;
                }
                break;

            case 49:
                {
                    XamlUserType userType49 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType49.AddMemberName("Task");
                    userType49.SetIsLocalType();
                    xamlType = userType49;
                }
                break;

            case 50:
                {
                    XamlUserType userType50 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Threading.Tasks.Task"));
                    userType50.SetIsReturnTypeStub();
                    xamlType = userType50;
                }
                break;

            case 51:
                {
                    XamlUserType userType51 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType51.Activator = Activate_51_DarkModeIconPatchConverter;
                    userType51.SetIsLocalType();
                    xamlType = userType51;
                }
                break;

            case 52:
                {
                    XamlUserType userType52 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType52.Activator = Activate_52_BooleanToVisibilityConverter;
                    userType52.AddMemberName("IsNegative");
                    userType52.SetIsLocalType();
                    xamlType = userType52;
                }
                break;

            case 53:
                {
                    XamlUserType userType53 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType53.Activator = Activate_53_DeviceStatusToColorConverter;
                    userType53.SetIsLocalType();
                    xamlType = userType53;
                }
                break;

            case 54:
                {
                    XamlUserType userType54 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType54.Activator = Activate_54_ResourceKeyToValueConverter;
                    userType54.SetIsLocalType();
                    xamlType = userType54;
                }
                break;

            case 55:
                {
                    XamlUserType userType55 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType55.Activator = Activate_55_EulaStatusToColorConverter;
                    userType55.SetIsLocalType();
                    xamlType = userType55;
                }
                break;

            case 56:
                {
                    XamlUserType userType56 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType56.Activator = Activate_56_EulaStatusTextConverter;
                    userType56.SetIsLocalType();
                    xamlType = userType56;
                }
                break;

            case 57:
                {
                    XamlUserType userType57 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType57.Activator = Activate_57_EnrollmentEulaDialog;
                    userType57.AddMemberName("Task");
                    userType57.AddMemberName("ViewModel");
                    userType57.AddMemberName("EulaContent");
                    userType57.AddMemberName("CurrentDevice");
                    userType57.SetIsLocalType();
                    xamlType = userType57;
                }
                break;

            case 58:
                {
                    XamlUserType userType58 =
                        new XamlUserType(this, typeName, userType, null);
                    userType58.SetIsReturnTypeStub();
                    xamlType = userType58;
                }
                break;

            case 59:
                {
                    XamlUserType userType59 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType59.SetIsReturnTypeStub();
                    xamlType = userType59;
                }
                break;

            case 60:
                {
                    XamlUserType userType60 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType60.SetIsReturnTypeStub();
                    xamlType = userType60;
                }
                break;

            case 61:
                {
                    XamlUserType userType61 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType61.Activator = Activate_61_EulaErrorDialog;
                    userType61.AddMemberName("Task");
                    userType61.SetIsLocalType();
                    xamlType = userType61;
                }
                break;

            case 62:
                {
                    XamlUserType userType62 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType62.SetIsLocalType();
                    xamlType = userType62;
                }
                break;

            case 63:
                {
                    XamlUserType userType63 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType63.AddMemberName("ViewModel");
                    userType63.SetIsLocalType();
                    xamlType = userType63;
                }
                break;

            case 64:
                {
                    XamlUserType userType64 =
                        new XamlUserType(this, typeName, userType, null);
                    userType64.SetIsReturnTypeStub();
                    xamlType = userType64;
                }
                break;

            case 65:
                {
                    XamlUserType userType65 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType65.Activator = Activate_65_PendingAppActionEulaDialog;
                    userType65.AddMemberName("AppEulaInfo");
                    userType65.AddMemberName("Task");
                    userType65.AddMemberName("ViewModel");
                    userType65.SetIsLocalType();
                    xamlType = userType65;
                }
                break;

            case 66:
                {
                    XamlUserType userType66 =
                        new XamlUserType(this, typeName, userType, null);
                    userType66.SetIsReturnTypeStub();
                    xamlType = userType66;
                }
                break;

            case 67:
                {
                    XamlUserType userType67 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType67.AddMemberName("Task");
                    userType67.SetIsLocalType();
                    xamlType = userType67;
                }
                break;

            case 68:
                {
                    XamlUserType userType68 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType68.Activator = Activate_68_NotificationAttachmentFileTypeConverter;
                    userType68.SetIsLocalType();
                    xamlType = userType68;
                }
                break;

            case 69:
                {
                    XamlUserType userType69 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType69.Activator = Activate_69_FileDisplayNameConverter;
                    userType69.SetIsLocalType();
                    xamlType = userType69;
                }
                break;

            case 70:
                {
                    XamlUserType userType70 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType70.Activator = Activate_70_DueDateToBackgroundConverter;
                    userType70.AddMemberName("OverdueBrush");
                    userType70.AddMemberName("TodayBrush");
                    userType70.AddMemberName("TomorrowBrush");
                    userType70.AddMemberName("NormalBrush");
                    userType70.SetIsLocalType();
                    xamlType = userType70;
                }
                break;

            case 71:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 72:
                {
                    XamlUserType userType72 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType72.Activator = Activate_72_DueDateToIconConverter;
                    userType72.SetIsLocalType();
                    xamlType = userType72;
                }
                break;

            case 73:
                {
                    XamlUserType userType73 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType73.Activator = Activate_73_SurveyControl;
                    userType73.AddMemberName("SurveyVisibility");
                    userType73.AddMemberName("IsCloseIconVisible");
                    userType73.AddMemberName("CloseCommand");
                    userType73.SetIsLocalType();
                    xamlType = userType73;
                }
                break;

            case 74:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 75:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 76:
                {
                    XamlUserType userType76 =
                        new XamlUserType(this, typeName, userType, null);
                    userType76.SetIsReturnTypeStub();
                    xamlType = userType76;
                }
                break;

            case 77:
                {
                    XamlUserType userType77 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Primitives.RangeBase"));
                    userType77.Activator = Activate_77_ProgressBar;
                    userType77.AddMemberName("IsIndeterminate");
                    userType77.AddMemberName("ShowError");
                    userType77.AddMemberName("ShowPaused");
                    userType77.AddMemberName("TemplateSettings");
                    xamlType = userType77;
                }
                break;

            case 78:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 79:
                {
                    XamlUserType userType79 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType79.SetIsReturnTypeStub();
                    xamlType = userType79;
                }
                break;

            case 80:
                {
                    XamlUserType userType80 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType80.Activator = Activate_80_ProgressRing;
                    userType80.AddMemberName("IsActive");
                    userType80.AddMemberName("IsIndeterminate");
                    userType80.AddMemberName("Maximum");
                    userType80.AddMemberName("Minimum");
                    userType80.AddMemberName("TemplateSettings");
                    userType80.AddMemberName("Value");
                    xamlType = userType80;
                }
                break;

            case 81:
                {
                    XamlUserType userType81 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType81.SetIsReturnTypeStub();
                    xamlType = userType81;
                }
                break;

            case 82:
                {
                    XamlUserType userType82 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType82.AddMemberName("ViewModel");
                    userType82.SetIsLocalType();
                    xamlType = userType82;
                }
                break;

            case 83:
                {
                    XamlUserType userType83 =
                        new XamlUserType(this, typeName, userType, null);
                    userType83.SetIsReturnTypeStub();
                    xamlType = userType83;
                }
                break;

            case 84:
                {
                    XamlUserType userType84 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType84.Activator = Activate_84_AppTile;
                    userType84.AddMemberName("Entitlement");
                    userType84.AddMemberName("DisplayMode");
                    userType84.SetIsLocalType();
                    xamlType = userType84;
                }
                break;

            case 85:
                {
                    XamlUserType userType85 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType85.SetIsReturnTypeStub();
                    xamlType = userType85;
                }
                break;

            case 86:
                {
                    XamlUserType userType86 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType86.AddEnumValue("None", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.None);
                    userType86.AddEnumValue("List", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.List);
                    userType86.AddEnumValue("Grid", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.AppDisplayOrder.Grid);
                    xamlType = userType86;
                }
                break;

            case 87:
                {
                    XamlUserType userType87 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType87.AddMemberName("ContentDialogTask");
                    userType87.SetIsLocalType();
                    xamlType = userType87;
                }
                break;

            case 88:
                {
                    XamlUserType userType88 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType88.AddMemberName("Task");
                    userType88.SetIsLocalType();
                    xamlType = userType88;
                }
                break;

            case 89:
                {
                    XamlUserType userType89 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType89.AddMemberName("Task");
                    userType89.SetIsLocalType();
                    xamlType = userType89;
                }
                break;

            case 90:
                {
                    XamlUserType userType90 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType90.Activator = Activate_90_HubDialog;
                    userType90.AddMemberName("HideDialog");
                    userType90.SetIsLocalType();
                    xamlType = userType90;
                }
                break;

            case 91:
                {
                    XamlUserType userType91 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.CustomControls.HubDialog"));
                    userType91.Activator = Activate_91_GenericContentDialog;
                    userType91.SetIsLocalType();
                    xamlType = userType91;
                }
                break;

            case 92:
                {
                    XamlUserType userType92 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentDialog"));
                    userType92.Activator = Activate_92_MessageContentDialog;
                    userType92.AddMemberName("Model");
                    userType92.AddMemberName("Task");
                    userType92.SetIsLocalType();
                    xamlType = userType92;
                }
                break;

            case 93:
                {
                    XamlUserType userType93 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType93.SetIsReturnTypeStub();
                    xamlType = userType93;
                }
                break;

            case 94:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 95:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 96:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 97:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 98:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 99:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 100:
                {
                    XamlUserType userType100 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.IconElement"));
                    userType100.Activator = Activate_100_AnimatedIcon;
                    userType100.SetContentPropertyName("Microsoft.UI.Xaml.Controls.AnimatedIcon.Source");
                    userType100.AddMemberName("Source");
                    userType100.AddMemberName("FallbackIconSource");
                    userType100.AddMemberName("MirroredWhenRightToLeft");
                    userType100.AddMemberName("State");
                    xamlType = userType100;
                }
                break;

            case 101:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 102:
                {
                    XamlUserType userType102 =
                        new XamlUserType(this, typeName, userType, null);
                    userType102.SetIsReturnTypeStub();
                    xamlType = userType102;
                }
                break;

            case 103:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 104:
                {
                    XamlUserType userType104 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType104.Activator = Activate_104_BooleanToPaneDisplayModeConverter;
                    userType104.SetIsLocalType();
                    xamlType = userType104;
                }
                break;

            case 105:
                {
                    XamlUserType userType105 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType105.Activator = Activate_105_NavigationMenuClickToExperienceNameConverter;
                    userType105.SetIsLocalType();
                    xamlType = userType105;
                }
                break;

            case 106:
                {
                    XamlUserType userType106 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType106.Activator = Activate_106_BadgeCountDisplayFormatConverter;
                    userType106.SetIsLocalType();
                    xamlType = userType106;
                }
                break;

            case 107:
                {
                    XamlUserType userType107 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType107.Activator = Activate_107_ApplicationInstallStatusToStringConverter;
                    userType107.SetIsLocalType();
                    xamlType = userType107;
                }
                break;

            case 108:
                {
                    XamlUserType userType108 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType108.Activator = Activate_108_LogEventLevelToCheckedConverter;
                    userType108.SetIsLocalType();
                    xamlType = userType108;
                }
                break;

            case 109:
                {
                    XamlUserType userType109 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType109.Activator = Activate_109_ApplicationInstallStatusToVisibilityConverter;
                    userType109.SetIsLocalType();
                    xamlType = userType109;
                }
                break;

            case 110:
                {
                    XamlUserType userType110 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType110.Activator = Activate_110_ApplicationInstallSuccessToStringConverter;
                    userType110.SetIsLocalType();
                    xamlType = userType110;
                }
                break;

            case 111:
                {
                    XamlUserType userType111 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType111.Activator = Activate_111_EntitlementResourceToImageConverter;
                    userType111.SetIsLocalType();
                    xamlType = userType111;
                }
                break;

            case 112:
                {
                    XamlUserType userType112 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType112.Activator = Activate_112_StatusToProgressPercVisibilityConverter;
                    userType112.AddMemberName("IsNegative");
                    userType112.SetIsLocalType();
                    xamlType = userType112;
                }
                break;

            case 113:
                {
                    XamlUserType userType113 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType113.Activator = Activate_113_StatusToTileTextMarginConverter;
                    userType113.SetIsLocalType();
                    xamlType = userType113;
                }
                break;

            case 114:
                {
                    XamlUserType userType114 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType114.Activator = Activate_114_StatusToScheduleGlyphConverter;
                    userType114.SetIsLocalType();
                    xamlType = userType114;
                }
                break;

            case 115:
                {
                    XamlUserType userType115 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType115.Activator = Activate_115_BooleanThreeStateVisibilityConverter;
                    userType115.SetIsLocalType();
                    xamlType = userType115;
                }
                break;

            case 116:
                {
                    XamlUserType userType116 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType116.Activator = Activate_116_BooleanToInfoBarSeverityConverter;
                    userType116.AddMemberName("IsNegative");
                    userType116.SetIsLocalType();
                    xamlType = userType116;
                }
                break;

            case 117:
                {
                    XamlUserType userType117 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType117.Activator = Activate_117_HexToColorConverter;
                    userType117.SetIsBindable();
                    userType117.SetIsLocalType();
                    xamlType = userType117;
                }
                break;

            case 118:
                {
                    XamlUserType userType118 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType118.Activator = Activate_118_InverseBooleanConverter;
                    userType118.SetIsLocalType();
                    xamlType = userType118;
                }
                break;

            case 119:
                {
                    XamlUserType userType119 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType119.Activator = Activate_119_ResourceToImageConverter;
                    userType119.SetIsLocalType();
                    xamlType = userType119;
                }
                break;

            case 120:
                {
                    XamlUserType userType120 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType120.Activator = Activate_120_WebErrorStatusToMessageConverter;
                    userType120.SetIsLocalType();
                    xamlType = userType120;
                }
                break;

            case 121:
                {
                    XamlUserType userType121 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType121.Activator = Activate_121_StringToBoolCustomConverter;
                    userType121.SetIsLocalType();
                    xamlType = userType121;
                }
                break;

            case 122:
                {
                    XamlUserType userType122 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType122.Activator = Activate_122_Base64StringToImageLoader;
                    userType122.SetIsLocalType();
                    xamlType = userType122;
                }
                break;

            case 123:
                {
                    XamlUserType userType123 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType123.Activator = Activate_123_BooleanToColorConverter;
                    userType123.SetIsLocalType();
                    xamlType = userType123;
                }
                break;

            case 124:
                {
                    XamlUserType userType124 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType124.Activator = Activate_124_LaunchProgressToColorConverter;
                    userType124.SetIsLocalType();
                    xamlType = userType124;
                }
                break;

            case 125:
                {
                    XamlUserType userType125 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType125.Activator = Activate_125_LaunchProgressToOpacityConverter;
                    userType125.SetIsLocalType();
                    xamlType = userType125;
                }
                break;

            case 126:
                {
                    XamlUserType userType126 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType126.Activator = Activate_126_BooleanToThicknessConverter;
                    userType126.SetIsLocalType();
                    xamlType = userType126;
                }
                break;

            case 127:
                {
                    XamlUserType userType127 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType127.Activator = Activate_127_EnumToStringConverter;
                    userType127.SetIsLocalType();
                    xamlType = userType127;
                }
                break;

            case 128:
                {
                    XamlUserType userType128 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType128.Activator = Activate_128_AcceptedDateConverter;
                    userType128.SetIsLocalType();
                    xamlType = userType128;
                }
                break;

            case 129:
                {
                    XamlUserType userType129 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType129.Activator = Activate_129_RemainingCharacterConverter;
                    userType129.SetIsLocalType();
                    xamlType = userType129;
                }
                break;

            case 130:
                {
                    XamlUserType userType130 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType130.Activator = Activate_130_ColorToIconPathConverter;
                    userType130.SetIsLocalType();
                    xamlType = userType130;
                }
                break;

            case 131:
                {
                    XamlUserType userType131 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType131.Activator = Activate_131_StringToVisibilityConverter;
                    userType131.SetIsLocalType();
                    xamlType = userType131;
                }
                break;

            case 132:
                {
                    XamlUserType userType132 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType132.Activator = Activate_132_ApplicationProgressStatusToInVisibilityConverter;
                    userType132.SetIsLocalType();
                    xamlType = userType132;
                }
                break;

            case 133:
                {
                    XamlUserType userType133 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType133.Activator = Activate_133_ApplicationCompletedStatusToVisibilityConverter;
                    userType133.AddMemberName("IsInstalled");
                    userType133.AddMemberName("IsWorkFlow");
                    userType133.AddMemberName("IsScheduled");
                    userType133.AddMemberName("IsUninstalledOnly");
                    userType133.SetIsLocalType();
                    xamlType = userType133;
                }
                break;

            case 134:
                {
                    XamlUserType userType134 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType134.Activator = Activate_134_AppTypeToDisplayNameOrIconConverter;
                    userType134.AddMemberName("GetDisplayName");
                    userType134.SetIsLocalType();
                    xamlType = userType134;
                }
                break;

            case 135:
                {
                    XamlUserType userType135 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType135.Activator = Activate_135_ApplicationDataToAppDetailsConverter;
                    userType135.SetIsLocalType();
                    xamlType = userType135;
                }
                break;

            case 136:
                {
                    XamlUserType userType136 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType136.Activator = Activate_136_StepNameToDisplayConverter;
                    userType136.SetIsLocalType();
                    xamlType = userType136;
                }
                break;

            case 137:
                {
                    XamlUserType userType137 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType137.Activator = Activate_137_CompletedStatusToVisibilityConverter;
                    userType137.SetIsLocalType();
                    xamlType = userType137;
                }
                break;

            case 138:
                {
                    XamlUserType userType138 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType138.Activator = Activate_138_WorkflowStatusToStringConverter;
                    userType138.SetIsLocalType();
                    xamlType = userType138;
                }
                break;

            case 139:
                {
                    XamlUserType userType139 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType139.Activator = Activate_139_FailedStatusToVisibilityConverter;
                    userType139.SetIsLocalType();
                    xamlType = userType139;
                }
                break;

            case 140:
                {
                    XamlUserType userType140 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType140.Activator = Activate_140_WorkflowStatusTextToVisibilityConverter;
                    userType140.SetIsLocalType();
                    xamlType = userType140;
                }
                break;

            case 141:
                {
                    XamlUserType userType141 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType141.Activator = Activate_141_SortOrderToLocalizationConverter;
                    userType141.SetIsLocalType();
                    xamlType = userType141;
                }
                break;

            case 142:
                {
                    XamlUserType userType142 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType142.Activator = Activate_142_HtmlTagRemovalConverter;
                    userType142.SetIsLocalType();
                    xamlType = userType142;
                }
                break;

            case 143:
                {
                    XamlUserType userType143 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType143.Activator = Activate_143_AppRatingToFillConverter;
                    userType143.AddMemberName("IsThumbsUp");
                    userType143.SetIsLocalType();
                    xamlType = userType143;
                }
                break;

            case 144:
                {
                    XamlUserType userType144 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType144.Activator = Activate_144_ListToVisibilityConverter;
                    userType144.SetIsLocalType();
                    xamlType = userType144;
                }
                break;

            case 145:
                {
                    XamlUserType userType145 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType145.Activator = Activate_145_FirstFewItemsConverter;
                    userType145.SetIsLocalType();
                    xamlType = userType145;
                }
                break;

            case 146:
                {
                    XamlUserType userType146 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType146.Activator = Activate_146_FirstFewItemsVisibilityConverter;
                    userType146.SetIsLocalType();
                    xamlType = userType146;
                }
                break;

            case 147:
                {
                    XamlUserType userType147 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType147.Activator = Activate_147_EulaVersionConverter;
                    userType147.SetIsLocalType();
                    xamlType = userType147;
                }
                break;

            case 148:
                {
                    XamlUserType userType148 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType148.Activator = Activate_148_FormattedDueDateConverter;
                    userType148.SetIsLocalType();
                    xamlType = userType148;
                }
                break;

            case 149:
                {
                    XamlUserType userType149 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType149.Activator = Activate_149_EntitlementDetailsConverter;
                    userType149.SetIsLocalType();
                    xamlType = userType149;
                }
                break;

            case 150:
                {
                    XamlUserType userType150 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType150.Activator = Activate_150_AppEulaTopFewEntitlementConverter;
                    userType150.SetIsLocalType();
                    xamlType = userType150;
                }
                break;

            case 151:
                {
                    XamlUserType userType151 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType151.Activator = Activate_151_AppEulaEntitlementCountConverter;
                    userType151.SetIsLocalType();
                    xamlType = userType151;
                }
                break;

            case 152:
                {
                    XamlUserType userType152 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType152.Activator = Activate_152_AppMultipleEulaDueDateConverter;
                    userType152.SetIsLocalType();
                    xamlType = userType152;
                }
                break;

            case 153:
                {
                    XamlUserType userType153 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType153.Activator = Activate_153_ForceDeleteApiMethodConverter;
                    userType153.SetIsLocalType();
                    xamlType = userType153;
                }
                break;

            case 154:
                {
                    XamlUserType userType154 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType154.Activator = Activate_154_NullToVisibilityConverter;
                    userType154.SetIsLocalType();
                    xamlType = userType154;
                }
                break;

            case 155:
                {
                    XamlUserType userType155 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType155.Activator = Activate_155_AppOrderListToVisibilityConverter;
                    userType155.SetIsLocalType();
                    xamlType = userType155;
                }
                break;

            case 156:
                {
                    XamlUserType userType156 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType156.Activator = Activate_156_AppOrderGridToVisibilityConverter;
                    userType156.SetIsLocalType();
                    xamlType = userType156;
                }
                break;

            case 157:
                {
                    XamlUserType userType157 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType157.Activator = Activate_157_BoolToBrushConverter;
                    userType157.AddMemberName("TrueBrush");
                    userType157.AddMemberName("FalseBrush");
                    userType157.SetIsLocalType();
                    xamlType = userType157;
                }
                break;

            case 158:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 159:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 160:
                {
                    XamlUserType userType160 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userType160.Activator = Activate_160_AnimatedVisualPlayer;
                    userType160.SetContentPropertyName("Microsoft.UI.Xaml.Controls.AnimatedVisualPlayer.Source");
                    userType160.AddMemberName("Source");
                    userType160.AddMemberName("FallbackContent");
                    userType160.AddMemberName("AnimationOptimization");
                    userType160.AddMemberName("AutoPlay");
                    userType160.AddMemberName("Diagnostics");
                    userType160.AddMemberName("Duration");
                    userType160.AddMemberName("IsAnimatedVisualLoaded");
                    userType160.AddMemberName("IsPlaying");
                    userType160.AddMemberName("PlaybackRate");
                    userType160.AddMemberName("ProgressObject");
                    userType160.AddMemberName("Stretch");
                    xamlType = userType160;
                }
                break;

            case 161:
                {
                    XamlUserType userType161 =
                        new XamlUserType(this, typeName, userType, null);
                    userType161.SetIsReturnTypeStub();
                    xamlType = userType161;
                }
                break;

            case 162:
                {
                    XamlUserType userType162 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType162.AddEnumValue("Latency", global::Microsoft.UI.Xaml.Controls.PlayerAnimationOptimization.Latency);
                    userType162.AddEnumValue("Resources", global::Microsoft.UI.Xaml.Controls.PlayerAnimationOptimization.Resources);
                    xamlType = userType162;
                }
                break;

            case 163:
                {
                    XamlUserType userType163 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userType163.SetIsReturnTypeStub();
                    xamlType = userType163;
                }
                break;

            case 164:
                {
                    XamlUserType userType164 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType164.SetIsReturnTypeStub();
                    xamlType = userType164;
                }
                break;

            case 165:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 166:
                {
                    XamlUserType userType166 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType166.Activator = Activate_166_Listview_loading_Dark;
                    userType166.AddMemberName("FrameCount");
                    userType166.AddMemberName("Framerate");
                    userType166.AddMemberName("Duration");
                    userType166.AddMemberName("Markers");
                    userType166.SetIsLocalType();
                    xamlType = userType166;
                }
                break;

            case 167:
                {
                    XamlUserType userType167 =
                        new XamlUserType(this, typeName, userType, null);
                    userType167.SetIsReturnTypeStub();
                    xamlType = userType167;
                }
                break;

            case 168:
                {
                    XamlUserType userType168 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType168.Activator = Activate_168_Listview_loading;
                    userType168.AddMemberName("FrameCount");
                    userType168.AddMemberName("Framerate");
                    userType168.AddMemberName("Duration");
                    userType168.AddMemberName("Markers");
                    userType168.SetIsLocalType();
                    xamlType = userType168;
                }
                break;

            case 169:
                {
                    XamlUserType userType169 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType169.AddMemberName("Behaviors");
                    xamlType = userType169;
                }
                break;

            case 170:
                {
                    XamlUserType userType170 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection"));
                    userType170.CollectionAdd = VectorAdd_170_BehaviorCollection;
                    userType170.SetIsReturnTypeStub();
                    xamlType = userType170;
                }
                break;

            case 171:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 172:
                {
                    XamlUserType userType172 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger"));
                    userType172.Activator = Activate_172_DataTriggerBehavior;
                    userType172.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType172.AddMemberName("Binding");
                    userType172.AddMemberName("Value");
                    userType172.AddMemberName("ComparisonCondition");
                    xamlType = userType172;
                }
                break;

            case 173:
                {
                    XamlUserType userType173 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Behavior"));
                    userType173.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType173.AddMemberName("Actions");
                    xamlType = userType173;
                }
                break;

            case 174:
                {
                    XamlUserType userType174 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType174.AddMemberName("AssociatedObject");
                    xamlType = userType174;
                }
                break;

            case 175:
                {
                    XamlUserType userType175 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObjectCollection"));
                    userType175.CollectionAdd = VectorAdd_175_ActionCollection;
                    userType175.SetIsReturnTypeStub();
                    xamlType = userType175;
                }
                break;

            case 176:
                {
                    XamlUserType userType176 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType176.AddEnumValue("Equal", global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType.Equal);
                    userType176.AddEnumValue("NotEqual", global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType.NotEqual);
                    userType176.AddEnumValue("LessThan", global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType.LessThan);
                    userType176.AddEnumValue("LessThanOrEqual", global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType.LessThanOrEqual);
                    userType176.AddEnumValue("GreaterThan", global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType.GreaterThan);
                    userType176.AddEnumValue("GreaterThanOrEqual", global::Microsoft.Xaml.Interactions.Core.ComparisonConditionType.GreaterThanOrEqual);
                    xamlType = userType176;
                }
                break;

            case 177:
                {
                    XamlUserType userType177 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType177.Activator = Activate_177_ChangePropertyAction;
                    userType177.AddMemberName("TargetObject");
                    userType177.AddMemberName("PropertyName");
                    userType177.AddMemberName("Value");
                    xamlType = userType177;
                }
                break;

            case 178:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 179:
                {
                    XamlUserType userType179 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType179.Activator = Activate_179_ActivityMonitor;
                    userType179.SetIsLocalType();
                    xamlType = userType179;
                }
                break;

            case 180:
                {
                    XamlUserType userType180 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType180.Activator = Activate_180_InfoBar;
                    userType180.SetContentPropertyName("Microsoft.UI.Xaml.Controls.InfoBar.Content");
                    userType180.AddMemberName("Content");
                    userType180.AddMemberName("IsOpen");
                    userType180.AddMemberName("IsClosable");
                    userType180.AddMemberName("Severity");
                    userType180.AddMemberName("ActionButton");
                    userType180.AddMemberName("CloseButtonCommand");
                    userType180.AddMemberName("CloseButtonCommandParameter");
                    userType180.AddMemberName("CloseButtonStyle");
                    userType180.AddMemberName("ContentTemplate");
                    userType180.AddMemberName("IconSource");
                    userType180.AddMemberName("IsIconVisible");
                    userType180.AddMemberName("Message");
                    userType180.AddMemberName("TemplateSettings");
                    userType180.AddMemberName("Title");
                    xamlType = userType180;
                }
                break;

            case 181:
                {
                    XamlUserType userType181 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType181.AddEnumValue("Informational", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Informational);
                    userType181.AddEnumValue("Success", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Success);
                    userType181.AddEnumValue("Warning", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Warning);
                    userType181.AddEnumValue("Error", global::Microsoft.UI.Xaml.Controls.InfoBarSeverity.Error);
                    xamlType = userType181;
                }
                break;

            case 182:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 183:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 184:
                {
                    XamlUserType userType184 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType184.SetIsReturnTypeStub();
                    xamlType = userType184;
                }
                break;

            case 185:
                {
                    XamlUserType userType185 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType185.Activator = Activate_185_AppEulaBanner;
                    userType185.AddMemberName("ReviewCommand");
                    userType185.SetIsLocalType();
                    xamlType = userType185;
                }
                break;

            case 186:
                {
                    XamlUserType userType186 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType186.Activator = Activate_186_AppSearchListItem;
                    userType186.AddMemberName("Entitlement");
                    userType186.AddMemberName("Favorite");
                    userType186.AddMemberName("ShowFavoriteButton");
                    userType186.SetIsLocalType();
                    xamlType = userType186;
                }
                break;

            case 187:
                {
                    XamlUserType userType187 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType187.SetIsReturnTypeStub();
                    xamlType = userType187;
                }
                break;

            case 188:
                {
                    XamlUserType userType188 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType188.Activator = Activate_188_DueDateControl;
                    userType188.SetIsLocalType();
                    xamlType = userType188;
                }
                break;

            case 189:
                {
                    XamlUserType userType189 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType189.Activator = Activate_189_EnrollmentEulaBanner;
                    userType189.AddMemberName("ReviewCommand");
                    userType189.SetIsLocalType();
                    xamlType = userType189;
                }
                break;

            case 190:
                {
                    XamlUserType userType190 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType190.Activator = Activate_190_ErrorPageUserControl;
                    userType190.AddMemberName("ErrorStatus");
                    userType190.SetIsLocalType();
                    xamlType = userType190;
                }
                break;

            case 191:
                {
                    XamlUserType userType191 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType191.Activator = Activate_191_EulaOverlayControl;
                    userType191.SetIsLocalType();
                    xamlType = userType191;
                }
                break;

            case 192:
                {
                    XamlUserType userType192 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType192.Activator = Activate_192_HistoryLoadingPreview;
                    userType192.SetIsLocalType();
                    xamlType = userType192;
                }
                break;

            case 193:
                {
                    XamlUserType userType193 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType193.Activator = Activate_193_HubImageControl;
                    userType193.AddMemberName("HubImageControlHeight");
                    userType193.AddMemberName("HubImageControlWidth");
                    userType193.AddMemberName("HubImageHorizontalAlignment");
                    userType193.SetIsLocalType();
                    xamlType = userType193;
                }
                break;

            case 194:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 195:
                {
                    XamlUserType userType195 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType195.Activator = Activate_195_Launcher_loading_Dark;
                    userType195.AddMemberName("IsImageLoadingAsynchronous");
                    userType195.AddMemberName("IsImageLoadingCompleted");
                    userType195.AddMemberName("FrameCount");
                    userType195.AddMemberName("Framerate");
                    userType195.AddMemberName("Duration");
                    userType195.AddMemberName("Markers");
                    userType195.SetIsLocalType();
                    xamlType = userType195;
                }
                break;

            case 196:
                {
                    XamlUserType userType196 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType196.Activator = Activate_196_Launcher_loading;
                    userType196.AddMemberName("IsImageLoadingAsynchronous");
                    userType196.AddMemberName("IsImageLoadingCompleted");
                    userType196.AddMemberName("FrameCount");
                    userType196.AddMemberName("Framerate");
                    userType196.AddMemberName("Duration");
                    userType196.AddMemberName("Markers");
                    userType196.SetIsLocalType();
                    xamlType = userType196;
                }
                break;

            case 197:
                {
                    XamlUserType userType197 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType197.Activator = Activate_197_HubLoadingAnimation;
                    userType197.SetIsLocalType();
                    xamlType = userType197;
                }
                break;

            case 198:
                {
                    XamlUserType userType198 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType198.AddMemberName("Shadow");
                    xamlType = userType198;
                }
                break;

            case 199:
                {
                    XamlUserType userType199 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType199.AddMemberName("BlurRadius");
                    userType199.AddMemberName("Opacity");
                    userType199.AddMemberName("Color");
                    userType199.AddMemberName("Offset");
                    xamlType = userType199;
                }
                break;

            case 200:
                {
                    XamlUserType userType200 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("CommunityToolkit.WinUI.UI.AttachedShadowBase"));
                    userType200.Activator = Activate_200_AttachedDropShadow;
                    userType200.AddMemberName("CastTo");
                    userType200.AddMemberName("IsMasked");
                    userType200.AddMemberName("CornerRadius");
                    xamlType = userType200;
                }
                break;

            case 201:
                {
                    XamlUserType userType201 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType201.Activator = Activate_201_LogoutWarning;
                    userType201.SetIsLocalType();
                    xamlType = userType201;
                }
                break;

            case 202:
                {
                    XamlUserType userType202 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType202.Activator = Activate_202_NotificationsPreview;
                    userType202.SetIsLocalType();
                    xamlType = userType202;
                }
                break;

            case 203:
                {
                    XamlUserType userType203 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                    userType203.Activator = Activate_203_SearchItemTemplateSelector;
                    userType203.AddMemberName("EmptyStateTemplate");
                    userType203.AddMemberName("ErrorStateTemplate");
                    userType203.AddMemberName("EmptyListStateTemplate");
                    userType203.AddMemberName("LoadingStateTemplate");
                    userType203.AddMemberName("OverallSummaryTemplate");
                    userType203.AddMemberName("SummaryTemplate");
                    userType203.AddMemberName("AppTileEntitlementTemplate");
                    userType203.AddMemberName("CategoryAppsSectionTemplate");
                    userType203.SetIsLocalType();
                    xamlType = userType203;
                }
                break;

            case 204:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 205:
                {
                    XamlUserType userType205 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType205.Activator = Activate_205_PageHeader;
                    userType205.AddMemberName("PageTitle");
                    userType205.AddMemberName("DisplaySearchBox");
                    userType205.AddMemberName("RefreshInProgress");
                    userType205.AddMemberName("DisplayRefreshButton");
                    userType205.AddMemberName("ItemsSource");
                    userType205.AddMemberName("SearchResults");
                    userType205.AddMemberName("PlaceHolderText");
                    userType205.AddMemberName("SearchType");
                    userType205.SetIsLocalType();
                    xamlType = userType205;
                }
                break;

            case 206:
                {
                    XamlUserType userType206 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<Object>"));
                    userType206.CollectionAdd = VectorAdd_206_ObservableCollection;
                    userType206.SetIsReturnTypeStub();
                    xamlType = userType206;
                }
                break;

            case 207:
                {
                    XamlUserType userType207 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType207.Activator = Activate_207_Collection;
                    userType207.CollectionAdd = VectorAdd_207_Collection;
                    xamlType = userType207;
                }
                break;

            case 208:
                {
                    XamlUserType userType208 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.ValueType"));
                    userType208.SetBoxedType(GetXamlTypeByName("EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SearchType"));
                    userType208.BoxInstance = userType208.BoxType<global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SearchType>;
                    userType208.SetIsReturnTypeStub();
                    xamlType = userType208;
                }
                break;

            case 209:
                {
                    XamlUserType userType209 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType209.AddEnumValue("Apps", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SearchType.Apps);
                    userType209.AddEnumValue("People", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SearchType.People);
                    xamlType = userType209;
                }
                break;

            case 210:
                {
                    XamlUserType userType210 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType210.Activator = Activate_210_PagePreview;
                    userType210.AddMemberName("ShowCustomizationPills");
                    userType210.AddMemberName("ShowPromoTiles");
                    userType210.AddMemberName("PreviewAppTileItems");
                    userType210.SetIsLocalType();
                    xamlType = userType210;
                }
                break;

            case 211:
                {
                    XamlUserType userType211 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType211.CollectionAdd = VectorAdd_211_List;
                    userType211.SetIsReturnTypeStub();
                    xamlType = userType211;
                }
                break;

            case 212:
                {
                    XamlUserType userType212 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType212.Activator = Activate_212_SplitButton;
                    userType212.AddMemberName("Command");
                    userType212.AddMemberName("CommandParameter");
                    userType212.AddMemberName("Flyout");
                    xamlType = userType212;
                }
                break;

            case 213:
                {
                    XamlUserType userType213 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType213.Activator = Activate_213_SortingDropdown;
                    userType213.AddMemberName("SelectedSortValue");
                    userType213.AddMemberName("ShowCustomSortInMenu");
                    userType213.AddMemberName("IsCustomSort");
                    userType213.AddMemberName("IsReorderEnabled");
                    userType213.SetIsLocalType();
                    xamlType = userType213;
                }
                break;

            case 214:
                {
                    XamlUserType userType214 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType214.AddEnumValue("None", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder.None);
                    userType214.AddEnumValue("Ascending", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder.Ascending);
                    userType214.AddEnumValue("Descending", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder.Descending);
                    userType214.AddEnumValue("Size", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder.Size);
                    userType214.AddEnumValue("RecentlyAdded", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder.RecentlyAdded);
                    userType214.AddEnumValue("Custom", global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder.Custom);
                    xamlType = userType214;
                }
                break;

            case 215:
                {
                    XamlUserType userType215 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                    userType215.Activator = Activate_215_SurveyQuestionTemplateSelector;
                    userType215.AddMemberName("RadioTemplate");
                    userType215.AddMemberName("CheckboxTemplate");
                    userType215.AddMemberName("RatingTemplate");
                    userType215.AddMemberName("TextTemplate");
                    userType215.SetIsLocalType();
                    xamlType = userType215;
                }
                break;

            case 216:
                {
                    XamlUserType userType216 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType216.Activator = Activate_216_RadioButtons;
                    userType216.SetContentPropertyName("Microsoft.UI.Xaml.Controls.RadioButtons.Items");
                    userType216.AddMemberName("Items");
                    userType216.AddMemberName("ItemsSource");
                    userType216.AddMemberName("ItemTemplate");
                    userType216.AddMemberName("Header");
                    userType216.AddMemberName("HeaderTemplate");
                    userType216.AddMemberName("MaxColumns");
                    userType216.AddMemberName("SelectedIndex");
                    userType216.AddMemberName("SelectedItem");
                    xamlType = userType216;
                }
                break;

            case 217:
                {
                    XamlUserType userType217 =
                        new XamlUserType(this, typeName, userType, null);
                    userType217.CollectionAdd = VectorAdd_217_IList;
                    userType217.SetIsReturnTypeStub();
                    xamlType = userType217;
                }
                break;

            case 218:
                {
                    XamlUserType userType218 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType218.Activator = Activate_218_SvgImageResourceControl;
                    userType218.AddMemberName("ImagePath");
                    userType218.AddMemberName("ImageColor");
                    userType218.SetIsLocalType();
                    xamlType = userType218;
                }
                break;

            case 219:
                {
                    XamlUserType userType219 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.NavigationViewItemBase"));
                    userType219.Activator = Activate_219_NavigationViewItem;
                    userType219.AddMemberName("CompactPaneLength");
                    userType219.AddMemberName("HasUnrealizedChildren");
                    userType219.AddMemberName("Icon");
                    userType219.AddMemberName("InfoBadge");
                    userType219.AddMemberName("IsChildSelected");
                    userType219.AddMemberName("IsExpanded");
                    userType219.AddMemberName("MenuItems");
                    userType219.AddMemberName("MenuItemsSource");
                    userType219.AddMemberName("SelectsOnInvoked");
                    xamlType = userType219;
                }
                break;

            case 220:
                {
                    XamlUserType userType220 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType220.AddMemberName("IsSelected");
                    xamlType = userType220;
                }
                break;

            case 221:
                {
                    XamlUserType userType221 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType221.SetIsReturnTypeStub();
                    xamlType = userType221;
                }
                break;

            case 222:
                {
                    XamlUserType userType222 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType222.Activator = Activate_222_NavigationView;
                    userType222.AddMemberName("IsBackButtonVisible");
                    userType222.AddMemberName("IsSettingsVisible");
                    userType222.AddMemberName("IsBackEnabled");
                    userType222.AddMemberName("CompactPaneLength");
                    userType222.AddMemberName("OpenPaneLength");
                    userType222.AddMemberName("CompactModeThresholdWidth");
                    userType222.AddMemberName("ExpandedModeThresholdWidth");
                    userType222.AddMemberName("PaneDisplayMode");
                    userType222.AddMemberName("IsPaneVisible");
                    userType222.AddMemberName("IsPaneToggleButtonVisible");
                    userType222.AddMemberName("MenuItemsSource");
                    userType222.AddMemberName("MenuItemTemplate");
                    userType222.AddMemberName("PaneToggleButtonStyle");
                    userType222.AddMemberName("FooterMenuItemsSource");
                    userType222.AddMemberName("SelectedItem");
                    userType222.AddMemberName("PaneHeader");
                    userType222.AddMemberName("AlwaysShowHeader");
                    userType222.AddMemberName("AutoSuggestBox");
                    userType222.AddMemberName("ContentOverlay");
                    userType222.AddMemberName("DisplayMode");
                    userType222.AddMemberName("FooterMenuItems");
                    userType222.AddMemberName("Header");
                    userType222.AddMemberName("HeaderTemplate");
                    userType222.AddMemberName("IsPaneOpen");
                    userType222.AddMemberName("IsTitleBarAutoPaddingEnabled");
                    userType222.AddMemberName("MenuItemContainerStyle");
                    userType222.AddMemberName("MenuItemContainerStyleSelector");
                    userType222.AddMemberName("MenuItemTemplateSelector");
                    userType222.AddMemberName("MenuItems");
                    userType222.AddMemberName("OverflowLabelMode");
                    userType222.AddMemberName("PaneCustomContent");
                    userType222.AddMemberName("PaneFooter");
                    userType222.AddMemberName("PaneTitle");
                    userType222.AddMemberName("SelectionFollowsFocus");
                    userType222.AddMemberName("SettingsItem");
                    userType222.AddMemberName("ShoulderNavigationEnabled");
                    userType222.AddMemberName("TemplateSettings");
                    xamlType = userType222;
                }
                break;

            case 223:
                {
                    XamlUserType userType223 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType223.AddEnumValue("Collapsed", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Collapsed);
                    userType223.AddEnumValue("Visible", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Visible);
                    userType223.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible.Auto);
                    xamlType = userType223;
                }
                break;

            case 224:
                {
                    XamlUserType userType224 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType224.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Auto);
                    userType224.AddEnumValue("Left", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Left);
                    userType224.AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.Top);
                    userType224.AddEnumValue("LeftCompact", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftCompact);
                    userType224.AddEnumValue("LeftMinimal", global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode.LeftMinimal);
                    xamlType = userType224;
                }
                break;

            case 225:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 226:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 227:
                {
                    XamlUserType userType227 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType227.AddEnumValue("Minimal", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Minimal);
                    userType227.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Compact);
                    userType227.AddEnumValue("Expanded", global::Microsoft.UI.Xaml.Controls.NavigationViewDisplayMode.Expanded);
                    xamlType = userType227;
                }
                break;

            case 228:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 229:
                {
                    XamlUserType userType229 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType229.AddEnumValue("MoreLabel", global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.MoreLabel);
                    userType229.AddEnumValue("NoLabel", global::Microsoft.UI.Xaml.Controls.NavigationViewOverflowLabelMode.NoLabel);
                    xamlType = userType229;
                }
                break;

            case 230:
                {
                    XamlUserType userType230 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType230.AddEnumValue("Disabled", global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Disabled);
                    userType230.AddEnumValue("Enabled", global::Microsoft.UI.Xaml.Controls.NavigationViewSelectionFollowsFocus.Enabled);
                    xamlType = userType230;
                }
                break;

            case 231:
                {
                    XamlUserType userType231 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType231.AddEnumValue("WhenSelectionFollowsFocus", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.WhenSelectionFollowsFocus);
                    userType231.AddEnumValue("Always", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Always);
                    userType231.AddEnumValue("Never", global::Microsoft.UI.Xaml.Controls.NavigationViewShoulderNavigationEnabled.Never);
                    xamlType = userType231;
                }
                break;

            case 232:
                {
                    XamlUserType userType232 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType232.SetIsReturnTypeStub();
                    xamlType = userType232;
                }
                break;

            case 233:
                {
                    XamlUserType userType233 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Window"));
                    userType233.AddMemberName("ViewModel");
                    userType233.SetIsLocalType();
                    xamlType = userType233;
                }
                break;

            case 234:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 235:
                {
                    XamlUserType userType235 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType235.SetIsReturnTypeStub();
                    userType235.SetIsLocalType();
                    xamlType = userType235;
                }
                break;

            case 236:
                {
                    XamlUserType userType236 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Control"));
                    userType236.Activator = Activate_236_TabView;
                    userType236.SetContentPropertyName("Microsoft.UI.Xaml.Controls.TabView.TabItems");
                    userType236.AddMemberName("TabItems");
                    userType236.AddMemberName("IsAddTabButtonVisible");
                    userType236.AddMemberName("AddTabButtonCommand");
                    userType236.AddMemberName("AddTabButtonCommandParameter");
                    userType236.AddMemberName("AllowDropTabs");
                    userType236.AddMemberName("CanDragTabs");
                    userType236.AddMemberName("CanReorderTabs");
                    userType236.AddMemberName("CloseButtonOverlayMode");
                    userType236.AddMemberName("SelectedIndex");
                    userType236.AddMemberName("SelectedItem");
                    userType236.AddMemberName("TabItemTemplate");
                    userType236.AddMemberName("TabItemTemplateSelector");
                    userType236.AddMemberName("TabItemsSource");
                    userType236.AddMemberName("TabStripFooter");
                    userType236.AddMemberName("TabStripFooterTemplate");
                    userType236.AddMemberName("TabStripHeader");
                    userType236.AddMemberName("TabStripHeaderTemplate");
                    userType236.AddMemberName("TabWidthMode");
                    xamlType = userType236;
                }
                break;

            case 237:
                {
                    XamlUserType userType237 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType237.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Auto);
                    userType237.AddEnumValue("OnPointerOver", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.OnPointerOver);
                    userType237.AddEnumValue("Always", global::Microsoft.UI.Xaml.Controls.TabViewCloseButtonOverlayMode.Always);
                    xamlType = userType237;
                }
                break;

            case 238:
                {
                    XamlUserType userType238 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType238.AddEnumValue("Equal", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.Equal);
                    userType238.AddEnumValue("SizeToContent", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.SizeToContent);
                    userType238.AddEnumValue("Compact", global::Microsoft.UI.Xaml.Controls.TabViewWidthMode.Compact);
                    xamlType = userType238;
                }
                break;

            case 239:
                {
                    XamlUserType userType239 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ListViewItem"));
                    userType239.Activator = Activate_239_TabViewItem;
                    userType239.AddMemberName("IsClosable");
                    userType239.AddMemberName("Header");
                    userType239.AddMemberName("HeaderTemplate");
                    userType239.AddMemberName("IconSource");
                    userType239.AddMemberName("TabViewTemplateSettings");
                    xamlType = userType239;
                }
                break;

            case 240:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 241:
                {
                    XamlUserType userType241 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType241.SetIsReturnTypeStub();
                    xamlType = userType241;
                }
                break;

            case 242:
                {
                    XamlUserType userType242 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType242.Activator = Activate_242_AdvancedSettingsPage;
                    userType242.SetIsLocalType();
                    xamlType = userType242;
                }
                break;

            case 243:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 244:
                {
                    XamlUserType userType244 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType244.Activator = Activate_244_AgentErrorPage;
                    userType244.SetIsLocalType();
                    xamlType = userType244;
                }
                break;

            case 245:
                {
                    XamlUserType userType245 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType245.Activator = Activate_245_AuthenticationPage;
                    userType245.SetIsLocalType();
                    xamlType = userType245;
                }
                break;

            case 246:
                {
                    XamlUserType userType246 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType246.Activator = Activate_246_AuthenticationTokenPage;
                    userType246.SetIsLocalType();
                    xamlType = userType246;
                }
                break;

            case 247:
                {
                    XamlUserType userType247 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType247.Activator = Activate_247_EnrollmentBlockedPage;
                    userType247.SetIsLocalType();
                    xamlType = userType247;
                }
                break;

            case 248:
                {
                    XamlUserType userType248 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType248.Activator = Activate_248_EnrollmentCompletePage;
                    userType248.SetIsLocalType();
                    xamlType = userType248;
                }
                break;

            case 249:
                {
                    XamlUserType userType249 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType249.Activator = Activate_249_EnrollmentOwnershipPage;
                    userType249.SetIsLocalType();
                    xamlType = userType249;
                }
                break;

            case 250:
                {
                    XamlUserType userType250 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType250.Activator = Activate_250_EoboConfirmUserPage;
                    userType250.SetIsLocalType();
                    xamlType = userType250;
                }
                break;

            case 251:
                {
                    XamlUserType userType251 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType251.Activator = Activate_251_EoboUsernamePage;
                    userType251.SetIsLocalType();
                    xamlType = userType251;
                }
                break;

            case 252:
                {
                    XamlUserType userType252 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType252.Activator = Activate_252_MultipleGroupIdSelectionPage;
                    userType252.SetIsLocalType();
                    xamlType = userType252;
                }
                break;

            case 253:
                {
                    XamlUserType userType253 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType253.Activator = Activate_253_NativeLoginPage;
                    userType253.SetIsLocalType();
                    xamlType = userType253;
                }
                break;

            case 254:
                {
                    XamlUserType userType254 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType254.Activator = Activate_254_SAMLAuthenticationLoginPage;
                    userType254.SetIsLocalType();
                    xamlType = userType254;
                }
                break;

            case 255:
                {
                    XamlUserType userType255 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType255.Activator = Activate_255_PageExtension;
                    userType255.AddMemberName("FocusWhenVisible");
                    userType255.SetIsLocalType();
                    xamlType = userType255;
                }
                break;

            case 256:
                {
                    XamlUserType userType256 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType256.Activator = Activate_256_ServerDetailsPage;
                    userType256.SetIsLocalType();
                    xamlType = userType256;
                }
                break;

            case 257:
                {
                    XamlUserType userType257 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType257.Activator = Activate_257_TermsAndConditionsPage;
                    userType257.SetIsLocalType();
                    xamlType = userType257;
                }
                break;

            case 258:
                {
                    XamlUserType userType258 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType258.Activator = Activate_258_VidmLoginPage;
                    userType258.SetIsLocalType();
                    xamlType = userType258;
                }
                break;

            case 259:
                {
                    XamlUserType userType259 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType259.Activator = Activate_259_WelcomePage;
                    userType259.SetIsLocalType();
                    xamlType = userType259;
                }
                break;

            case 260:
                {
                    XamlUserType userType260 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType260.Activator = Activate_260_CoverPage;
                    userType260.SetIsLocalType();
                    xamlType = userType260;
                }
                break;

            case 261:
                {
                    XamlUserType userType261 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType261.Activator = Activate_261_DataAnalyticsPage;
                    userType261.SetIsLocalType();
                    xamlType = userType261;
                }
                break;

            case 262:
                {
                    XamlUserType userType262 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType262.Activator = Activate_262_GdprPage;
                    userType262.SetIsLocalType();
                    xamlType = userType262;
                }
                break;

            case 263:
                {
                    XamlUserType userType263 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType263.Activator = Activate_263_InformationPage;
                    userType263.SetIsLocalType();
                    xamlType = userType263;
                }
                break;

            case 264:
                {
                    XamlUserType userType264 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType264.Activator = Activate_264_PrivacyDetailsPage;
                    userType264.SetIsLocalType();
                    xamlType = userType264;
                }
                break;

            case 265:
                {
                    XamlUserType userType265 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType265.Activator = Activate_265_UrlPage;
                    userType265.SetIsLocalType();
                    xamlType = userType265;
                }
                break;

            case 266:
                {
                    XamlUserType userType266 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.DataTemplateSelector"));
                    userType266.Activator = Activate_266_PromotionTemplateSelector;
                    userType266.AddMemberName("PromotionTileItemTemplate");
                    userType266.AddMemberName("PromotionTileCategoryItemTemplate");
                    userType266.SetIsLocalType();
                    xamlType = userType266;
                }
                break;

            case 267:
                {
                    XamlUserType userType267 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.ContentControl"));
                    userType267.Activator = Activate_267_TeachingTip;
                    userType267.AddMemberName("IsLightDismissEnabled");
                    userType267.AddMemberName("HeroContentPlacement");
                    userType267.AddMemberName("PreferredPlacement");
                    userType267.AddMemberName("IsOpen");
                    userType267.AddMemberName("ActionButtonCommand");
                    userType267.AddMemberName("ActionButtonCommandParameter");
                    userType267.AddMemberName("ActionButtonContent");
                    userType267.AddMemberName("ActionButtonStyle");
                    userType267.AddMemberName("CloseButtonCommand");
                    userType267.AddMemberName("CloseButtonCommandParameter");
                    userType267.AddMemberName("CloseButtonContent");
                    userType267.AddMemberName("CloseButtonStyle");
                    userType267.AddMemberName("HeroContent");
                    userType267.AddMemberName("IconSource");
                    userType267.AddMemberName("PlacementMargin");
                    userType267.AddMemberName("ShouldConstrainToRootBounds");
                    userType267.AddMemberName("Subtitle");
                    userType267.AddMemberName("TailVisibility");
                    userType267.AddMemberName("Target");
                    userType267.AddMemberName("TemplateSettings");
                    userType267.AddMemberName("Title");
                    xamlType = userType267;
                }
                break;

            case 268:
                {
                    XamlUserType userType268 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType268.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Auto);
                    userType268.AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Top);
                    userType268.AddEnumValue("Bottom", global::Microsoft.UI.Xaml.Controls.TeachingTipHeroContentPlacementMode.Bottom);
                    xamlType = userType268;
                }
                break;

            case 269:
                {
                    XamlUserType userType269 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType269.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Auto);
                    userType269.AddEnumValue("Top", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Top);
                    userType269.AddEnumValue("Bottom", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Bottom);
                    userType269.AddEnumValue("Left", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Left);
                    userType269.AddEnumValue("Right", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Right);
                    userType269.AddEnumValue("TopRight", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.TopRight);
                    userType269.AddEnumValue("TopLeft", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.TopLeft);
                    userType269.AddEnumValue("BottomRight", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.BottomRight);
                    userType269.AddEnumValue("BottomLeft", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.BottomLeft);
                    userType269.AddEnumValue("LeftTop", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.LeftTop);
                    userType269.AddEnumValue("LeftBottom", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.LeftBottom);
                    userType269.AddEnumValue("RightTop", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.RightTop);
                    userType269.AddEnumValue("RightBottom", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.RightBottom);
                    userType269.AddEnumValue("Center", global::Microsoft.UI.Xaml.Controls.TeachingTipPlacementMode.Center);
                    xamlType = userType269;
                }
                break;

            case 270:
                {
                    XamlUserType userType270 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType270.AddEnumValue("Auto", global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Auto);
                    userType270.AddEnumValue("Visible", global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Visible);
                    userType270.AddEnumValue("Collapsed", global::Microsoft.UI.Xaml.Controls.TeachingTipTailVisibility.Collapsed);
                    xamlType = userType270;
                }
                break;

            case 271:
                {
                    XamlUserType userType271 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType271.SetIsReturnTypeStub();
                    xamlType = userType271;
                }
                break;

            case 272:
                {
                    XamlUserType userType272 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.FrameworkElement"));
                    userType272.Activator = Activate_272_ItemsRepeater;
                    userType272.SetContentPropertyName("Microsoft.UI.Xaml.Controls.ItemsRepeater.ItemTemplate");
                    userType272.AddMemberName("ItemTemplate");
                    userType272.AddMemberName("ItemsSource");
                    userType272.AddMemberName("Background");
                    userType272.AddMemberName("HorizontalCacheLength");
                    userType272.AddMemberName("ItemTransitionProvider");
                    userType272.AddMemberName("ItemsSourceView");
                    userType272.AddMemberName("Layout");
                    userType272.AddMemberName("VerticalCacheLength");
                    xamlType = userType272;
                }
                break;

            case 273:
                {
                    XamlUserType userType273 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType273.SetIsReturnTypeStub();
                    xamlType = userType273;
                }
                break;

            case 274:
                {
                    XamlUserType userType274 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType274.SetIsReturnTypeStub();
                    xamlType = userType274;
                }
                break;

            case 275:
                {
                    XamlUserType userType275 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType275.SetIsReturnTypeStub();
                    xamlType = userType275;
                }
                break;

            case 276:
                {
                    XamlUserType userType276 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType276.Activator = Activate_276_AppCatalogPage;
                    userType276.AddMemberName("ViewModel");
                    userType276.SetIsLocalType();
                    xamlType = userType276;
                }
                break;

            case 277:
                {
                    XamlUserType userType277 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Native.PageViewModelBase"));
                    userType277.SetIsReturnTypeStub();
                    xamlType = userType277;
                }
                break;

            case 278:
                {
                    XamlUserType userType278 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    xamlType = userType278;
                }
                break;

            case 279:
                {
                    XamlUserType userType279 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType279.Activator = Activate_279_AppCategoryPage;
                    userType279.AddMemberName("ViewModel");
                    userType279.SetIsLocalType();
                    xamlType = userType279;
                }
                break;

            case 280:
                {
                    XamlUserType userType280 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Native.PageViewModelBase"));
                    xamlType = userType280;
                }
                break;

            case 281:
                {
                    XamlUserType userType281 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Panel"));
                    userType281.Activator = Activate_281_WrapPanel;
                    userType281.AddMemberName("HorizontalSpacing");
                    userType281.AddMemberName("VerticalSpacing");
                    userType281.AddMemberName("Orientation");
                    userType281.AddMemberName("Padding");
                    userType281.AddMemberName("StretchChild");
                    xamlType = userType281;
                }
                break;

            case 282:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 283:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 284:
                {
                    XamlUserType userType284 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Enum"));
                    userType284.AddEnumValue("None", global::CommunityToolkit.WinUI.UI.Controls.StretchChild.None);
                    userType284.AddEnumValue("Last", global::CommunityToolkit.WinUI.UI.Controls.StretchChild.Last);
                    xamlType = userType284;
                }
                break;

            case 285:
                {
                    XamlUserType userType285 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType285.Activator = Activate_285_AppDetailPage;
                    userType285.AddMemberName("ViewModel");
                    userType285.SetIsLocalType();
                    xamlType = userType285;
                }
                break;

            case 286:
                {
                    XamlUserType userType286 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Native.PageViewModelBase"));
                    userType286.SetIsReturnTypeStub();
                    xamlType = userType286;
                }
                break;

            case 287:
                {
                    XamlUserType userType287 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType287.SetIsLocalType();
                    xamlType = userType287;
                }
                break;

            case 288:
                {
                    XamlUserType userType288 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.Views.Common.PageBase"));
                    userType288.Activator = Activate_288_AppSearchPage;
                    userType288.SetIsLocalType();
                    xamlType = userType288;
                }
                break;

            case 289:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 290:
                {
                    XamlUserType userType290 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType290.Activator = Activate_290_DeviceDetailPage;
                    userType290.AddMemberName("ViewModel");
                    userType290.AddMemberName("PreviewDeviceActionItems");
                    userType290.SetIsLocalType();
                    xamlType = userType290;
                }
                break;

            case 291:
                {
                    XamlUserType userType291 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Support.SupportViewModelBase"));
                    userType291.SetIsReturnTypeStub();
                    xamlType = userType291;
                }
                break;

            case 292:
                {
                    XamlUserType userType292 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    xamlType = userType292;
                }
                break;

            case 293:
                {
                    XamlUserType userType293 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType293.Activator = Activate_293_FavoritesPage;
                    userType293.AddMemberName("ViewModel");
                    userType293.SetIsLocalType();
                    xamlType = userType293;
                }
                break;

            case 294:
                {
                    XamlUserType userType294 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Native.PageViewModelBase"));
                    userType294.SetIsReturnTypeStub();
                    xamlType = userType294;
                }
                break;

            case 295:
                {
                    XamlUserType userType295 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType295.Activator = Activate_295_NotificationShortCardControl;
                    userType295.SetIsLocalType();
                    xamlType = userType295;
                }
                break;

            case 296:
                {
                    XamlUserType userType296 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.UserControl"));
                    userType296.Activator = Activate_296_NotificationSectionControl;
                    userType296.AddMemberName("UnreadCount");
                    userType296.AddMemberName("Items");
                    userType296.AddMemberName("Header");
                    userType296.SetIsLocalType();
                    xamlType = userType296;
                }
                break;

            case 297:
                {
                    XamlUserType userType297 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel>"));
                    userType297.CollectionAdd = VectorAdd_297_ObservableCollection;
                    userType297.SetIsReturnTypeStub();
                    xamlType = userType297;
                }
                break;

            case 298:
                {
                    XamlUserType userType298 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType298.Activator = Activate_298_Collection;
                    userType298.CollectionAdd = VectorAdd_298_Collection;
                    xamlType = userType298;
                }
                break;

            case 299:
                {
                    XamlUserType userType299 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType299.AddMemberName("NotificationId");
                    userType299.AddMemberName("NotificationDescription");
                    userType299.AddMemberName("NotificationImage");
                    userType299.AddMemberName("BannerSourceUrl");
                    userType299.AddMemberName("BannerType");
                    userType299.AddMemberName("IsBannerVideo");
                    userType299.AddMemberName("NotificationSubtitle");
                    userType299.AddMemberName("NotificationTitle");
                    userType299.AddMemberName("RelativeTime");
                    userType299.AddMemberName("DueDate");
                    userType299.AddMemberName("AttachmentsCount");
                    userType299.AddMemberName("IsAttachmentAvailable");
                    userType299.AddMemberName("ShowDefaultImage");
                    userType299.AddMemberName("IsHistoryNotification");
                    userType299.AddMemberName("IsUnreadInformationalNotification");
                    userType299.AddMemberName("ActionMessage");
                    userType299.AddMemberName("ShowSingleButton");
                    userType299.AddMemberName("ShowTwoButtons");
                    userType299.AddMemberName("ShowMenuFlyout");
                    userType299.AddMemberName("IsPrimaryButtonEnabled");
                    userType299.AddMemberName("IsSecondaryButtonEnabled");
                    userType299.AddMemberName("IsTertiaryButtonEnabled");
                    userType299.AddMemberName("ShowNotificationLink");
                    userType299.AddMemberName("NewEntitlements");
                    userType299.AddMemberName("HasNewEntitlements");
                    userType299.AddMemberName("PrimaryButtonText");
                    userType299.AddMemberName("SecondaryButtonText");
                    userType299.AddMemberName("TertiaryButtonText");
                    userType299.AddMemberName("NotificationLink");
                    userType299.AddMemberName("PrimaryActionCommand");
                    userType299.AddMemberName("SecondaryActionCommand");
                    userType299.AddMemberName("TertiaryActionCommand");
                    userType299.AddMemberName("LaunchNotificationLinkCommand");
                    userType299.AddMemberName("CloseCommand");
                    userType299.AddMemberName("ReadInformationNotificationCommand");
                    userType299.AddMemberName("MarkViewedNotificationCommand");
                    userType299.AddMemberName("CardClickCommand");
                    xamlType = userType299;
                }
                break;

            case 300:
                {
                    XamlUserType userType300 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("System.Collections.ObjectModel.Collection`1<EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent>"));
                    userType300.CollectionAdd = VectorAdd_300_ObservableCollection;
                    userType300.SetIsReturnTypeStub();
                    xamlType = userType300;
                }
                break;

            case 301:
                {
                    XamlUserType userType301 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType301.Activator = Activate_301_Collection;
                    userType301.CollectionAdd = VectorAdd_301_Collection;
                    xamlType = userType301;
                }
                break;

            case 302:
                {
                    XamlUserType userType302 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType302.Activator = Activate_302_NewEntitlementContent;
                    userType302.AddMemberName("AppName");
                    userType302.AddMemberName("AppType");
                    userType302.AddMemberName("AppId");
                    userType302.AddMemberName("IsNewAppApplicable");
                    userType302.AddMemberName("IconUrl");
                    userType302.AddMemberName("ApplicableDeviceTypes");
                    userType302.AddMemberName("IsAvailable");
                    xamlType = userType302;
                }
                break;

            case 303:
                {
                    XamlUserType userType303 =
                        new XamlUserType(this, typeName, userType, null);
                    userType303.CollectionAdd = VectorAdd_303_IList;
                    userType303.SetIsReturnTypeStub();
                    xamlType = userType303;
                }
                break;

            case 304:
                {
                    XamlUserType userType304 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Object"));
                    userType304.SetIsReturnTypeStub();
                    xamlType = userType304;
                }
                break;

            case 305:
                {
                    XamlUserType userType305 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType305.SetIsReturnTypeStub();
                    xamlType = userType305;
                }
                break;

            case 306:
                {
                    XamlUserType userType306 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType306.Activator = Activate_306_NotificationsPage;
                    userType306.AddMemberName("ViewModel");
                    userType306.SetIsLocalType();
                    xamlType = userType306;
                }
                break;

            case 307:
                {
                    XamlUserType userType307 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType307.SetIsReturnTypeStub();
                    xamlType = userType307;
                }
                break;

            case 308:
                {
                    XamlUserType userType308 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Xaml.Interactivity.Trigger"));
                    userType308.Activator = Activate_308_EventTriggerBehavior;
                    userType308.SetContentPropertyName("Microsoft.Xaml.Interactivity.Trigger.Actions");
                    userType308.AddMemberName("EventName");
                    userType308.AddMemberName("SourceObject");
                    xamlType = userType308;
                }
                break;

            case 309:
                {
                    XamlUserType userType309 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType309.Activator = Activate_309_InvokeCommandAction;
                    userType309.AddMemberName("Command");
                    userType309.AddMemberName("CommandParameter");
                    userType309.AddMemberName("InputConverter");
                    userType309.AddMemberName("InputConverterParameter");
                    userType309.AddMemberName("InputConverterLanguage");
                    xamlType = userType309;
                }
                break;

            case 310:
                {
                    xamlType = new XamlSystemBaseType(typeName, userType);
                }
                break;

            case 311:
                {
                    XamlUserType userType311 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType311.Activator = Activate_311_PeoplePage;
                    userType311.SetIsLocalType();
                    xamlType = userType311;
                }
                break;

            case 312:
                {
                    XamlUserType userType312 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType312.Activator = Activate_312_SupportPage;
                    userType312.AddMemberName("ViewModel");
                    userType312.SetIsLocalType();
                    xamlType = userType312;
                }
                break;

            case 313:
                {
                    XamlUserType userType313 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Support.SupportViewModelBase"));
                    userType313.SetIsReturnTypeStub();
                    xamlType = userType313;
                }
                break;

            case 314:
                {
                    XamlUserType userType314 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType314.Activator = Activate_314_ViewActivity;
                    userType314.AddMemberName("ViewModel");
                    userType314.SetIsLocalType();
                    xamlType = userType314;
                }
                break;

            case 315:
                {
                    XamlUserType userType315 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.Logic.ViewModels.Native.AppCategoryPageViewModel"));
                    userType315.SetIsReturnTypeStub();
                    xamlType = userType315;
                }
                break;

            case 316:
                {
                    XamlUserType userType316 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType316.Activator = Activate_316_BitLockerEncryptionPage;
                    userType316.SetIsLocalType();
                    xamlType = userType316;
                }
                break;

            case 317:
                {
                    XamlUserType userType317 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType317.Activator = Activate_317_BlackListedPage;
                    userType317.SetIsLocalType();
                    xamlType = userType317;
                }
                break;

            case 318:
                {
                    XamlUserType userType318 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType318.Activator = Activate_318_ExtendedSplash;
                    userType318.SetIsLocalType();
                    xamlType = userType318;
                }
                break;

            case 319:
                {
                    XamlUserType userType319 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType319.Activator = Activate_319_HomePage;
                    userType319.AddMemberName("ViewModel");
                    userType319.SetIsLocalType();
                    xamlType = userType319;
                }
                break;

            case 320:
                {
                    XamlUserType userType320 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType320.SetIsReturnTypeStub();
                    xamlType = userType320;
                }
                break;

            case 321:
                {
                    XamlUserType userType321 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType321.Activator = Activate_321_PostEnrollmentOnboardingPage;
                    userType321.SetIsLocalType();
                    xamlType = userType321;
                }
                break;

            case 322:
                {
                    XamlUserType userType322 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType322.Activator = Activate_322_AccountsPage;
                    userType322.SetIsLocalType();
                    xamlType = userType322;
                }
                break;

            case 323:
                {
                    XamlUserType userType323 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType323.Activator = Activate_323_HubStatusPage;
                    userType323.SetIsLocalType();
                    xamlType = userType323;
                }
                break;

            case 324:
                {
                    XamlUserType userType324 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType324.Activator = Activate_324_OpenCloseAnimation;
                    userType324.AddMemberName("OpenAnimation");
                    userType324.AddMemberName("CloseAnimation");
                    userType324.SetIsLocalType();
                    xamlType = userType324;
                }
                break;

            case 325:
                {
                    XamlUserType userType325 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType325.Activator = Activate_325_GbAppCatalogPage;
                    userType325.AddMemberName("ViewModel");
                    userType325.SetIsLocalType();
                    xamlType = userType325;
                }
                break;

            case 326:
                {
                    XamlUserType userType326 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbWebViewBase"));
                    userType326.SetIsReturnTypeStub();
                    userType326.SetIsLocalType();
                    xamlType = userType326;
                }
                break;

            case 327:
                {
                    XamlUserType userType327 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.Toolkit.Mvvm.ComponentModel.ObservableObject"));
                    userType327.SetIsLocalType();
                    xamlType = userType327;
                }
                break;

            case 328:
                {
                    XamlUserType userType328 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType328.Activator = Activate_328_GbFavoritesPage;
                    userType328.AddMemberName("ViewModel");
                    userType328.SetIsLocalType();
                    xamlType = userType328;
                }
                break;

            case 329:
                {
                    XamlUserType userType329 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbWebViewBase"));
                    userType329.SetIsReturnTypeStub();
                    userType329.SetIsLocalType();
                    xamlType = userType329;
                }
                break;

            case 330:
                {
                    XamlUserType userType330 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType330.Activator = Activate_330_GbNotificationsPage;
                    userType330.AddMemberName("ViewModel");
                    userType330.SetIsLocalType();
                    xamlType = userType330;
                }
                break;

            case 331:
                {
                    XamlUserType userType331 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbWebViewBase"));
                    userType331.SetIsReturnTypeStub();
                    userType331.SetIsLocalType();
                    xamlType = userType331;
                }
                break;

            case 332:
                {
                    XamlUserType userType332 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType332.Activator = Activate_332_GbPeoplePage;
                    userType332.AddMemberName("ViewModel");
                    userType332.SetIsLocalType();
                    xamlType = userType332;
                }
                break;

            case 333:
                {
                    XamlUserType userType333 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbWebViewBase"));
                    userType333.SetIsReturnTypeStub();
                    userType333.SetIsLocalType();
                    xamlType = userType333;
                }
                break;

            case 334:
                {
                    XamlUserType userType334 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.Controls.Page"));
                    userType334.Activator = Activate_334_GbSupportPage;
                    userType334.AddMemberName("ViewModel");
                    userType334.SetIsLocalType();
                    xamlType = userType334;
                }
                break;

            case 335:
                {
                    XamlUserType userType335 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbWebViewBase"));
                    userType335.SetIsReturnTypeStub();
                    userType335.SetIsLocalType();
                    xamlType = userType335;
                }
                break;

            case 336:
                {
                    XamlUserType userType336 =
                        new XamlUserType(this, typeName, userType, GetXamlTypeByName("Microsoft.UI.Xaml.DependencyObject"));
                    userType336.Activator = Activate_336_TreeViewNode;
                    userType336.AddMemberName("Children");
                    userType336.AddMemberName("Content");
                    userType336.AddMemberName("Depth");
                    userType336.AddMemberName("HasChildren");
                    userType336.AddMemberName("HasUnrealizedChildren");
                    userType336.AddMemberName("IsExpanded");
                    userType336.AddMemberName("Parent");
                    userType336.SetIsBindable();
                    xamlType = userType336;
                }
                break;

            case 337:
                {
                    XamlUserType userType337 =
                        new XamlUserType(this, typeName, userType, null);
                    userType337.CollectionAdd = VectorAdd_337_IList;
                    userType337.SetIsReturnTypeStub();
                    xamlType = userType337;
                }
                break;
            }
            return xamlType;
        }
    }
}
