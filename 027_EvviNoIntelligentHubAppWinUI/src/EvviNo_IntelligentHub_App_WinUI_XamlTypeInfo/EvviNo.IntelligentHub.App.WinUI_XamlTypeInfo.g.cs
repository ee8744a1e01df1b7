#pragma warning disable 1591

namespace EvviNo.IntelligentHub.App.WinUI.EvviNo_IntelligentHub_App_WinUI_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private int LookupTypeIndexByName(string typeName)
        {
            if(_typeNameTable == null)
            {
                InitTypeTables();
            }

            for (int i=0; i<_typeNameTable.Length; i++)
            {
                if(string.CompareOrdinal(_typeNameTable[i], typeName) == 0)
                {
                    return i;
                }
            }

            return -1;
        }

        private int LookupTypeIndexByType(global::System.Type type)
        {
            if(_typeTable == null)
            {
                InitTypeTables();
            }

            for(int i=0; i<_typeTable.Length; i++)
            {
                if(type == _typeTable[i] )
                {
                    return i;
                }
            }

            return -1;
        }

        private object Activate_0_XamlControlsResources() { return new global::Microsoft.UI.Xaml.Controls.XamlControlsResources(); }
        private object Activate_8_WebView2() { return new global::Microsoft.UI.Xaml.Controls.WebView2(); }
        private object Activate_18_PersonPicture() { return new global::Microsoft.UI.Xaml.Controls.PersonPicture(); }
        private object Activate_23_Contact() { return new global::Windows.ApplicationModel.Contacts.Contact(); }
        private object Activate_26_AccountsDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AccountsDialog(); }
        private object Activate_30_AppActionDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionDialog(); }
        private object Activate_32_AppActionEulaDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppActionEulaDialog(); }
        private object Activate_34_AppEulaContentDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.AppEulaContentDialog(); }
        private object Activate_38_NumberBox() { return new global::Microsoft.UI.Xaml.Controls.NumberBox(); }
        private object Activate_51_DarkModeIconPatchConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.DarkModeIconPatchConverter(); }
        private object Activate_52_BooleanToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToVisibilityConverter(); }
        private object Activate_53_DeviceStatusToColorConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.DeviceStatusToColorConverter(); }
        private object Activate_54_ResourceKeyToValueConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ResourceKeyToValueConverter(); }
        private object Activate_55_EulaStatusToColorConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.EulaStatusToColorConverter(); }
        private object Activate_56_EulaStatusTextConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.EulaStatusTextConverter(); }
        private object Activate_57_EnrollmentEulaDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EnrollmentEulaDialog(); }
        private object Activate_59_EnrollmentEulaContent() { return new global::EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula.EnrollmentEulaContent(); }
        private object Activate_60_MyDeviceTile() { return new global::EvviNo.IntelligentHub.App.Logic.Models.Support.MyDeviceTile(); }
        private object Activate_61_EulaErrorDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.EulaErrorDialog(); }
        private object Activate_65_PendingAppActionEulaDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.ContentDialogs.PendingAppActionEulaDialog(); }
        private object Activate_68_NotificationAttachmentFileTypeConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.NotificationAttachmentFileTypeConverter(); }
        private object Activate_69_FileDisplayNameConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.FileDisplayNameConverter(); }
        private object Activate_70_DueDateToBackgroundConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToBackgroundConverter(); }
        private object Activate_72_DueDateToIconConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.DueDateToIconConverter(); }
        private object Activate_73_SurveyControl() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.SurveyControl(); }
        private object Activate_77_ProgressBar() { return new global::Microsoft.UI.Xaml.Controls.ProgressBar(); }
        private object Activate_80_ProgressRing() { return new global::Microsoft.UI.Xaml.Controls.ProgressRing(); }
        private object Activate_84_AppTile() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.AppTile(); }
        private object Activate_85_EntitlementTile() { return new global::EvviNo.IntelligentHub.App.Logic.Models.Catalog.EntitlementTile(); }
        private object Activate_90_HubDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.CustomControls.HubDialog(); }
        private object Activate_91_GenericContentDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.CustomControls.GenericContentDialog(); }
        private object Activate_92_MessageContentDialog() { return new global::EvviNo.IntelligentHub.App.WinUI.CustomControls.MessageContentDialog(); }
        private object Activate_93_ContentMessageModel() { return new global::EvviNo.IntelligentHub.Modules.Infra.Contract.Models.ContentMessageModel(); }
        private object Activate_100_AnimatedIcon() { return new global::Microsoft.UI.Xaml.Controls.AnimatedIcon(); }
        private object Activate_104_BooleanToPaneDisplayModeConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToPaneDisplayModeConverter(); }
        private object Activate_105_NavigationMenuClickToExperienceNameConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.NavigationMenuClickToExperienceNameConverter(); }
        private object Activate_106_BadgeCountDisplayFormatConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BadgeCountDisplayFormatConverter(); }
        private object Activate_107_ApplicationInstallStatusToStringConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ApplicationInstallStatusToStringConverter(); }
        private object Activate_108_LogEventLevelToCheckedConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.LogEventLevelToCheckedConverter(); }
        private object Activate_109_ApplicationInstallStatusToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ApplicationInstallStatusToVisibilityConverter(); }
        private object Activate_110_ApplicationInstallSuccessToStringConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ApplicationInstallSuccessToStringConverter(); }
        private object Activate_111_EntitlementResourceToImageConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.EntitlementResourceToImageConverter(); }
        private object Activate_112_StatusToProgressPercVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.StatusToProgressPercVisibilityConverter(); }
        private object Activate_113_StatusToTileTextMarginConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.StatusToTileTextMarginConverter(); }
        private object Activate_114_StatusToScheduleGlyphConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.StatusToScheduleGlyphConverter(); }
        private object Activate_115_BooleanThreeStateVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanThreeStateVisibilityConverter(); }
        private object Activate_116_BooleanToInfoBarSeverityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToInfoBarSeverityConverter(); }
        private object Activate_117_HexToColorConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.HexToColorConverter(); }
        private object Activate_118_InverseBooleanConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.InverseBooleanConverter(); }
        private object Activate_119_ResourceToImageConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ResourceToImageConverter(); }
        private object Activate_120_WebErrorStatusToMessageConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.WebErrorStatusToMessageConverter(); }
        private object Activate_121_StringToBoolCustomConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.StringToBoolCustomConverter(); }
        private object Activate_122_Base64StringToImageLoader() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.Base64StringToImageLoader(); }
        private object Activate_123_BooleanToColorConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToColorConverter(); }
        private object Activate_124_LaunchProgressToColorConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.LaunchProgressToColorConverter(); }
        private object Activate_125_LaunchProgressToOpacityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.LaunchProgressToOpacityConverter(); }
        private object Activate_126_BooleanToThicknessConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BooleanToThicknessConverter(); }
        private object Activate_127_EnumToStringConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.EnumToStringConverter(); }
        private object Activate_128_AcceptedDateConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AcceptedDateConverter(); }
        private object Activate_129_RemainingCharacterConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.RemainingCharacterConverter(); }
        private object Activate_130_ColorToIconPathConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ColorToIconPathConverter(); }
        private object Activate_131_StringToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.StringToVisibilityConverter(); }
        private object Activate_132_ApplicationProgressStatusToInVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ApplicationProgressStatusToInVisibilityConverter(); }
        private object Activate_133_ApplicationCompletedStatusToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ApplicationCompletedStatusToVisibilityConverter(); }
        private object Activate_134_AppTypeToDisplayNameOrIconConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppTypeToDisplayNameOrIconConverter(); }
        private object Activate_135_ApplicationDataToAppDetailsConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ApplicationDataToAppDetailsConverter(); }
        private object Activate_136_StepNameToDisplayConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.StepNameToDisplayConverter(); }
        private object Activate_137_CompletedStatusToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.CompletedStatusToVisibilityConverter(); }
        private object Activate_138_WorkflowStatusToStringConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.WorkflowStatusToStringConverter(); }
        private object Activate_139_FailedStatusToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.FailedStatusToVisibilityConverter(); }
        private object Activate_140_WorkflowStatusTextToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.WorkflowStatusTextToVisibilityConverter(); }
        private object Activate_141_SortOrderToLocalizationConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.SortOrderToLocalizationConverter(); }
        private object Activate_142_HtmlTagRemovalConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.HtmlTagRemovalConverter(); }
        private object Activate_143_AppRatingToFillConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppRatingToFillConverter(); }
        private object Activate_144_ListToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ListToVisibilityConverter(); }
        private object Activate_145_FirstFewItemsConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.FirstFewItemsConverter(); }
        private object Activate_146_FirstFewItemsVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.FirstFewItemsVisibilityConverter(); }
        private object Activate_147_EulaVersionConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.EulaVersionConverter(); }
        private object Activate_148_FormattedDueDateConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.FormattedDueDateConverter(); }
        private object Activate_149_EntitlementDetailsConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.EntitlementDetailsConverter(); }
        private object Activate_150_AppEulaTopFewEntitlementConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppEulaTopFewEntitlementConverter(); }
        private object Activate_151_AppEulaEntitlementCountConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppEulaEntitlementCountConverter(); }
        private object Activate_152_AppMultipleEulaDueDateConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppMultipleEulaDueDateConverter(); }
        private object Activate_153_ForceDeleteApiMethodConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.ForceDeleteApiMethodConverter(); }
        private object Activate_154_NullToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.NullToVisibilityConverter(); }
        private object Activate_155_AppOrderListToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppOrderListToVisibilityConverter(); }
        private object Activate_156_AppOrderGridToVisibilityConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.AppOrderGridToVisibilityConverter(); }
        private object Activate_157_BoolToBrushConverter() { return new global::EvviNo.IntelligentHub.App.WinUI.Convertors.BoolToBrushConverter(); }
        private object Activate_160_AnimatedVisualPlayer() { return new global::Microsoft.UI.Xaml.Controls.AnimatedVisualPlayer(); }
        private object Activate_166_Listview_loading_Dark() { return new global::AnimatedVisuals.Listview_loading_Dark(); }
        private object Activate_168_Listview_loading() { return new global::AnimatedVisuals.Listview_loading(); }
        private object Activate_170_BehaviorCollection() { return new global::Microsoft.Xaml.Interactivity.BehaviorCollection(); }
        private object Activate_172_DataTriggerBehavior() { return new global::Microsoft.Xaml.Interactions.Core.DataTriggerBehavior(); }
        private object Activate_175_ActionCollection() { return new global::Microsoft.Xaml.Interactivity.ActionCollection(); }
        private object Activate_177_ChangePropertyAction() { return new global::Microsoft.Xaml.Interactions.Core.ChangePropertyAction(); }
        private object Activate_179_ActivityMonitor() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.ActivityMonitor(); }
        private object Activate_180_InfoBar() { return new global::Microsoft.UI.Xaml.Controls.InfoBar(); }
        private object Activate_184_InfoBarTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.InfoBarTemplateSettings(); }
        private object Activate_185_AppEulaBanner() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.AppEulaBanner(); }
        private object Activate_186_AppSearchListItem() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.AppSearchListItem(); }
        private object Activate_187_EntitlementWeb() { return new global::EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EntitlementWeb(); }
        private object Activate_188_DueDateControl() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.DueDateControl(); }
        private object Activate_189_EnrollmentEulaBanner() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.EnrollmentEulaBanner(); }
        private object Activate_190_ErrorPageUserControl() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.ErrorPageUserControl(); }
        private object Activate_191_EulaOverlayControl() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.EulaOverlayControl(); }
        private object Activate_192_HistoryLoadingPreview() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.HistoryLoadingPreview(); }
        private object Activate_193_HubImageControl() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.HubImageControl(); }
        private object Activate_195_Launcher_loading_Dark() { return new global::AnimatedVisuals.Launcher_loading_Dark(); }
        private object Activate_196_Launcher_loading() { return new global::AnimatedVisuals.Launcher_loading(); }
        private object Activate_197_HubLoadingAnimation() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.HubLoadingAnimation(); }
        private object Activate_200_AttachedDropShadow() { return new global::CommunityToolkit.WinUI.UI.AttachedDropShadow(); }
        private object Activate_201_LogoutWarning() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.LogoutWarning(); }
        private object Activate_202_NotificationsPreview() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.NotificationsPreview(); }
        private object Activate_203_SearchItemTemplateSelector() { return new global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector(); }
        private object Activate_205_PageHeader() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader(); }
        private object Activate_206_ObservableCollection() { return new global::System.Collections.ObjectModel.ObservableCollection<object>(); }
        private object Activate_207_Collection() { return new global::System.Collections.ObjectModel.Collection<object>(); }
        private object Activate_210_PagePreview() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview(); }
        private object Activate_211_List() { return new global::System.Collections.Generic.List<int>(); }
        private object Activate_212_SplitButton() { return new global::Microsoft.UI.Xaml.Controls.SplitButton(); }
        private object Activate_213_SortingDropdown() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown(); }
        private object Activate_215_SurveyQuestionTemplateSelector() { return new global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector(); }
        private object Activate_216_RadioButtons() { return new global::Microsoft.UI.Xaml.Controls.RadioButtons(); }
        private object Activate_218_SvgImageResourceControl() { return new global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl(); }
        private object Activate_219_NavigationViewItem() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewItem(); }
        private object Activate_221_InfoBadge() { return new global::Microsoft.UI.Xaml.Controls.InfoBadge(); }
        private object Activate_222_NavigationView() { return new global::Microsoft.UI.Xaml.Controls.NavigationView(); }
        private object Activate_232_NavigationViewTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.NavigationViewTemplateSettings(); }
        private object Activate_236_TabView() { return new global::Microsoft.UI.Xaml.Controls.TabView(); }
        private object Activate_239_TabViewItem() { return new global::Microsoft.UI.Xaml.Controls.TabViewItem(); }
        private object Activate_241_TabViewItemTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.TabViewItemTemplateSettings(); }
        private object Activate_242_AdvancedSettingsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.AdvancedSettingsPage(); }
        private object Activate_244_AgentErrorPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.AgentErrorPage(); }
        private object Activate_245_AuthenticationPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.AuthenticationPage(); }
        private object Activate_246_AuthenticationTokenPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.AuthenticationTokenPage(); }
        private object Activate_247_EnrollmentBlockedPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.EnrollmentBlockedPage(); }
        private object Activate_248_EnrollmentCompletePage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.EnrollmentCompletePage(); }
        private object Activate_249_EnrollmentOwnershipPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.EnrollmentOwnershipPage(); }
        private object Activate_250_EoboConfirmUserPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.EoboConfirmUserPage(); }
        private object Activate_251_EoboUsernamePage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.EoboUsernamePage(); }
        private object Activate_252_MultipleGroupIdSelectionPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.MultipleGroupIdSelectionPage(); }
        private object Activate_253_NativeLoginPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.NativeLoginPage(); }
        private object Activate_254_SAMLAuthenticationLoginPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.SAMLAuthenticationLoginPage(); }
        private object Activate_255_PageExtension() { return new global::EvviNo.IntelligentHub.App.WinUI.Extensions.PageExtension(); }
        private object Activate_256_ServerDetailsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.ServerDetailsPage(); }
        private object Activate_257_TermsAndConditionsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.TermsAndConditionsPage(); }
        private object Activate_258_VidmLoginPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.VidmLoginPage(); }
        private object Activate_259_WelcomePage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Enrollment.WelcomePage(); }
        private object Activate_260_CoverPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.GDPR.CoverPage(); }
        private object Activate_261_DataAnalyticsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.GDPR.DataAnalyticsPage(); }
        private object Activate_262_GdprPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.GDPR.GdprPage(); }
        private object Activate_263_InformationPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.GDPR.InformationPage(); }
        private object Activate_264_PrivacyDetailsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.GDPR.PrivacyDetailsPage(); }
        private object Activate_265_UrlPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.GDPR.UrlPage(); }
        private object Activate_266_PromotionTemplateSelector() { return new global::EvviNo.IntelligentHub.App.WinUI.Selectors.PromotionTemplateSelector(); }
        private object Activate_267_TeachingTip() { return new global::Microsoft.UI.Xaml.Controls.TeachingTip(); }
        private object Activate_271_TeachingTipTemplateSettings() { return new global::Microsoft.UI.Xaml.Controls.TeachingTipTemplateSettings(); }
        private object Activate_272_ItemsRepeater() { return new global::Microsoft.UI.Xaml.Controls.ItemsRepeater(); }
        private object Activate_273_ItemCollectionTransitionProvider() { return new global::Microsoft.UI.Xaml.Controls.ItemCollectionTransitionProvider(); }
        private object Activate_276_AppCatalogPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.AppCatalogPage(); }
        private object Activate_279_AppCategoryPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.AppCategoryPage(); }
        private object Activate_281_WrapPanel() { return new global::CommunityToolkit.WinUI.UI.Controls.WrapPanel(); }
        private object Activate_285_AppDetailPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.AppDetailPage(); }
        private object Activate_288_AppSearchPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.AppSearchPage(); }
        private object Activate_290_DeviceDetailPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.DeviceDetailPage(); }
        private object Activate_293_FavoritesPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.FavoritesPage(); }
        private object Activate_295_NotificationShortCardControl() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationShortCardControl(); }
        private object Activate_296_NotificationSectionControl() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl(); }
        private object Activate_297_ObservableCollection() { return new global::System.Collections.ObjectModel.ObservableCollection<global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel>(); }
        private object Activate_298_Collection() { return new global::System.Collections.ObjectModel.Collection<global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel>(); }
        private object Activate_300_ObservableCollection() { return new global::System.Collections.ObjectModel.ObservableCollection<global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent>(); }
        private object Activate_301_Collection() { return new global::System.Collections.ObjectModel.Collection<global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent>(); }
        private object Activate_302_NewEntitlementContent() { return new global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent(); }
        private object Activate_304_Link() { return new global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Link(); }
        private object Activate_306_NotificationsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.NotificationsPage(); }
        private object Activate_308_EventTriggerBehavior() { return new global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior(); }
        private object Activate_309_InvokeCommandAction() { return new global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction(); }
        private object Activate_311_PeoplePage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.PeoplePage(); }
        private object Activate_312_SupportPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.SupportPage(); }
        private object Activate_314_ViewActivity() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Native.ViewActivity(); }
        private object Activate_316_BitLockerEncryptionPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.BitLockerEncryptionPage(); }
        private object Activate_317_BlackListedPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.BlackListedPage(); }
        private object Activate_318_ExtendedSplash() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.ExtendedSplash(); }
        private object Activate_319_HomePage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.HomePage(); }
        private object Activate_321_PostEnrollmentOnboardingPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.PostEnrollmentOnboardingPage(); }
        private object Activate_322_AccountsPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Support.AccountsPage(); }
        private object Activate_323_HubStatusPage() { return new global::EvviNo.IntelligentHub.App.WinUI.Views.Support.HubStatusPage(); }
        private object Activate_324_OpenCloseAnimation() { return new global::EvviNo.IntelligentHub.App.WinUI.DependencyObjects.OpenCloseAnimation(); }
    }
}

#pragma warning restore 1591
