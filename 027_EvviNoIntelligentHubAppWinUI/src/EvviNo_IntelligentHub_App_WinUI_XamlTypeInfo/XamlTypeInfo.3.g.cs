#pragma warning disable 1591

namespace EvviNo.IntelligentHub.App.WinUI.EvviNo_IntelligentHub_App_WinUI_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        private void set_330_WrapPanel_VerticalSpacing(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).VerticalSpacing = (global::System.Double)Value;
        }
        private object get_331_WrapPanel_Orientation(object instance)
        {
            return (object) ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).Orientation;
        }
        private void set_331_WrapPanel_Orientation(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).Orientation = (global::Microsoft.UI.Xaml.Controls.Orientation)Value;
        }
        private object get_332_WrapPanel_Padding(object instance)
        {
            return (object) ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).Padding;
        }
        private void set_332_WrapPanel_Padding(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).Padding = (global::Microsoft.UI.Xaml.Thickness)Value;
        }
        private object get_333_WrapPanel_StretchChild(object instance)
        {
            return (object) ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).StretchChild;
        }
        private void set_333_WrapPanel_StretchChild(object instance, object Value)
        {
            ((global::CommunityToolkit.WinUI.UI.Controls.WrapPanel)instance).StretchChild = (global::CommunityToolkit.WinUI.UI.Controls.StretchChild)Value;
        }
        private object get_334_AppDetailPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.AppDetailPage)instance).ViewModel;
        }
        private void set_334_AppDetailPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.AppDetailPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.Native.AppDetailPageViewModel)Value;
        }
        private object get_335_DeviceDetailPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.DeviceDetailPage)instance).ViewModel;
        }
        private void set_335_DeviceDetailPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.DeviceDetailPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.Native.DeviceDetailPageViewModel)Value;
        }
        private object get_336_DeviceDetailPage_PreviewDeviceActionItems(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.DeviceDetailPage)instance).PreviewDeviceActionItems;
        }
        private object get_337_FavoritesPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.FavoritesPage)instance).ViewModel;
        }
        private void set_337_FavoritesPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.FavoritesPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.Native.FavoritesPageViewModel)Value;
        }
        private object get_338_NotificationSectionControl_UnreadCount(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl)instance).UnreadCount;
        }
        private void set_338_NotificationSectionControl_UnreadCount(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl)instance).UnreadCount = (global::System.Int32)Value;
        }
        private object get_339_NotificationSectionControl_Items(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl)instance).Items;
        }
        private void set_339_NotificationSectionControl_Items(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl)instance).Items = (global::System.Collections.ObjectModel.ObservableCollection<global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel>)Value;
        }
        private object get_340_NotificationShortCardControlViewModel_NotificationId(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationId;
        }
        private object get_341_NotificationShortCardControlViewModel_NotificationDescription(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationDescription;
        }
        private void set_341_NotificationShortCardControlViewModel_NotificationDescription(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationDescription = (global::System.String)Value;
        }
        private object get_342_NotificationShortCardControlViewModel_NotificationImage(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationImage;
        }
        private void set_342_NotificationShortCardControlViewModel_NotificationImage(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationImage = (global::System.String)Value;
        }
        private object get_343_NotificationShortCardControlViewModel_BannerSourceUrl(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).BannerSourceUrl;
        }
        private void set_343_NotificationShortCardControlViewModel_BannerSourceUrl(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).BannerSourceUrl = (global::System.String)Value;
        }
        private object get_344_NotificationShortCardControlViewModel_BannerType(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).BannerType;
        }
        private void set_344_NotificationShortCardControlViewModel_BannerType(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).BannerType = (global::System.String)Value;
        }
        private object get_345_NotificationShortCardControlViewModel_IsBannerVideo(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsBannerVideo;
        }
        private object get_346_NotificationShortCardControlViewModel_NotificationSubtitle(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationSubtitle;
        }
        private void set_346_NotificationShortCardControlViewModel_NotificationSubtitle(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationSubtitle = (global::System.String)Value;
        }
        private object get_347_NotificationShortCardControlViewModel_NotificationTitle(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationTitle;
        }
        private void set_347_NotificationShortCardControlViewModel_NotificationTitle(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationTitle = (global::System.String)Value;
        }
        private object get_348_NotificationShortCardControlViewModel_RelativeTime(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).RelativeTime;
        }
        private void set_348_NotificationShortCardControlViewModel_RelativeTime(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).RelativeTime = (global::System.String)Value;
        }
        private object get_349_NotificationShortCardControlViewModel_DueDate(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).DueDate;
        }
        private void set_349_NotificationShortCardControlViewModel_DueDate(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).DueDate = (global::System.String)Value;
        }
        private object get_350_NotificationShortCardControlViewModel_AttachmentsCount(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).AttachmentsCount;
        }
        private void set_350_NotificationShortCardControlViewModel_AttachmentsCount(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).AttachmentsCount = (global::System.Int32)Value;
        }
        private object get_351_NotificationShortCardControlViewModel_IsAttachmentAvailable(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsAttachmentAvailable;
        }
        private void set_351_NotificationShortCardControlViewModel_IsAttachmentAvailable(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsAttachmentAvailable = (global::System.Boolean)Value;
        }
        private object get_352_NotificationShortCardControlViewModel_ShowDefaultImage(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ShowDefaultImage;
        }
        private object get_353_NotificationShortCardControlViewModel_IsHistoryNotification(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsHistoryNotification;
        }
        private void set_353_NotificationShortCardControlViewModel_IsHistoryNotification(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsHistoryNotification = (global::System.Boolean)Value;
        }
        private object get_354_NotificationShortCardControlViewModel_IsUnreadInformationalNotification(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsUnreadInformationalNotification;
        }
        private void set_354_NotificationShortCardControlViewModel_IsUnreadInformationalNotification(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsUnreadInformationalNotification = (global::System.Boolean)Value;
        }
        private object get_355_NotificationShortCardControlViewModel_ActionMessage(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ActionMessage;
        }
        private void set_355_NotificationShortCardControlViewModel_ActionMessage(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ActionMessage = (global::System.String)Value;
        }
        private object get_356_NotificationShortCardControlViewModel_ShowSingleButton(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ShowSingleButton;
        }
        private object get_357_NotificationShortCardControlViewModel_ShowTwoButtons(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ShowTwoButtons;
        }
        private object get_358_NotificationShortCardControlViewModel_ShowMenuFlyout(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ShowMenuFlyout;
        }
        private object get_359_NotificationShortCardControlViewModel_IsPrimaryButtonEnabled(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsPrimaryButtonEnabled;
        }
        private void set_359_NotificationShortCardControlViewModel_IsPrimaryButtonEnabled(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsPrimaryButtonEnabled = (global::System.Boolean)Value;
        }
        private object get_360_NotificationShortCardControlViewModel_IsSecondaryButtonEnabled(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsSecondaryButtonEnabled;
        }
        private void set_360_NotificationShortCardControlViewModel_IsSecondaryButtonEnabled(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsSecondaryButtonEnabled = (global::System.Boolean)Value;
        }
        private object get_361_NotificationShortCardControlViewModel_IsTertiaryButtonEnabled(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsTertiaryButtonEnabled;
        }
        private void set_361_NotificationShortCardControlViewModel_IsTertiaryButtonEnabled(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).IsTertiaryButtonEnabled = (global::System.Boolean)Value;
        }
        private object get_362_NotificationShortCardControlViewModel_ShowNotificationLink(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ShowNotificationLink;
        }
        private object get_363_NotificationShortCardControlViewModel_NewEntitlements(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NewEntitlements;
        }
        private object get_364_NewEntitlementContent_AppName(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).AppName;
        }
        private void set_364_NewEntitlementContent_AppName(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).AppName = (global::System.String)Value;
        }
        private object get_365_NewEntitlementContent_AppType(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).AppType;
        }
        private void set_365_NewEntitlementContent_AppType(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).AppType = (global::System.String)Value;
        }
        private object get_366_NewEntitlementContent_AppId(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).AppId;
        }
        private void set_366_NewEntitlementContent_AppId(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).AppId = (global::System.String)Value;
        }
        private object get_367_NewEntitlementContent_IsNewAppApplicable(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).IsNewAppApplicable;
        }
        private void set_367_NewEntitlementContent_IsNewAppApplicable(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).IsNewAppApplicable = (global::System.Boolean)Value;
        }
        private object get_368_NewEntitlementContent_IconUrl(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).IconUrl;
        }
        private void set_368_NewEntitlementContent_IconUrl(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).IconUrl = (global::System.String)Value;
        }
        private object get_369_NewEntitlementContent_ApplicableDeviceTypes(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).ApplicableDeviceTypes;
        }
        private void set_369_NewEntitlementContent_ApplicableDeviceTypes(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).ApplicableDeviceTypes = (global::System.Collections.Generic.IList<global::System.String>)Value;
        }
        private object get_370_NewEntitlementContent_IsAvailable(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).IsAvailable;
        }
        private void set_370_NewEntitlementContent_IsAvailable(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.NewEntitlementContent)instance).IsAvailable = (global::System.Boolean)Value;
        }
        private object get_371_NotificationShortCardControlViewModel_HasNewEntitlements(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).HasNewEntitlements;
        }
        private object get_372_NotificationShortCardControlViewModel_PrimaryButtonText(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).PrimaryButtonText;
        }
        private void set_372_NotificationShortCardControlViewModel_PrimaryButtonText(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).PrimaryButtonText = (global::System.String)Value;
        }
        private object get_373_NotificationShortCardControlViewModel_SecondaryButtonText(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).SecondaryButtonText;
        }
        private void set_373_NotificationShortCardControlViewModel_SecondaryButtonText(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).SecondaryButtonText = (global::System.String)Value;
        }
        private object get_374_NotificationShortCardControlViewModel_TertiaryButtonText(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).TertiaryButtonText;
        }
        private void set_374_NotificationShortCardControlViewModel_TertiaryButtonText(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).TertiaryButtonText = (global::System.String)Value;
        }
        private object get_375_NotificationShortCardControlViewModel_NotificationLink(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationLink;
        }
        private void set_375_NotificationShortCardControlViewModel_NotificationLink(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).NotificationLink = (global::EvviNo.IntelligentHub.Modules.Notifications.Contract.Models.Link)Value;
        }
        private object get_376_NotificationShortCardControlViewModel_PrimaryActionCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).PrimaryActionCommand;
        }
        private object get_377_NotificationShortCardControlViewModel_SecondaryActionCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).SecondaryActionCommand;
        }
        private object get_378_NotificationShortCardControlViewModel_TertiaryActionCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).TertiaryActionCommand;
        }
        private object get_379_NotificationShortCardControlViewModel_LaunchNotificationLinkCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).LaunchNotificationLinkCommand;
        }
        private object get_380_NotificationShortCardControlViewModel_CloseCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).CloseCommand;
        }
        private object get_381_NotificationShortCardControlViewModel_ReadInformationNotificationCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).ReadInformationNotificationCommand;
        }
        private object get_382_NotificationShortCardControlViewModel_MarkViewedNotificationCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).MarkViewedNotificationCommand;
        }
        private object get_383_NotificationShortCardControlViewModel_CardClickCommand(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.Logic.ViewModels.Notification.NotificationShortCardControlViewModel)instance).CardClickCommand;
        }
        private object get_384_NotificationSectionControl_Header(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl)instance).Header;
        }
        private void set_384_NotificationSectionControl_Header(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.Notification.NotificationSectionControl)instance).Header = (global::System.String)Value;
        }
        private object get_385_NotificationsPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.NotificationsPage)instance).ViewModel;
        }
        private object get_386_EventTriggerBehavior_EventName(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName;
        }
        private void set_386_EventTriggerBehavior_EventName(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).EventName = (global::System.String)Value;
        }
        private object get_387_EventTriggerBehavior_SourceObject(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject;
        }
        private void set_387_EventTriggerBehavior_SourceObject(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.EventTriggerBehavior)instance).SourceObject = Value;
        }
        private object get_388_InvokeCommandAction_Command(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command;
        }
        private void set_388_InvokeCommandAction_Command(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).Command = (global::System.Windows.Input.ICommand)Value;
        }
        private object get_389_InvokeCommandAction_CommandParameter(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter;
        }
        private void set_389_InvokeCommandAction_CommandParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).CommandParameter = Value;
        }
        private object get_390_InvokeCommandAction_InputConverter(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter;
        }
        private void set_390_InvokeCommandAction_InputConverter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverter = (global::Microsoft.UI.Xaml.Data.IValueConverter)Value;
        }
        private object get_391_InvokeCommandAction_InputConverterParameter(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter;
        }
        private void set_391_InvokeCommandAction_InputConverterParameter(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterParameter = Value;
        }
        private object get_392_InvokeCommandAction_InputConverterLanguage(object instance)
        {
            return (object) ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage;
        }
        private void set_392_InvokeCommandAction_InputConverterLanguage(object instance, object Value)
        {
            ((global::Microsoft.Xaml.Interactions.Core.InvokeCommandAction)instance).InputConverterLanguage = (global::System.String)Value;
        }
        private object get_393_SupportPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.SupportPage)instance).ViewModel;
        }
        private void set_393_SupportPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.SupportPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.Native.SupportPageViewModel)Value;
        }
        private object get_394_ViewActivity_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.ViewActivity)instance).ViewModel;
        }
        private void set_394_ViewActivity_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Native.ViewActivity)instance).ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.Native.ViewActivityPageViewModel)Value;
        }
        private object get_395_HomePage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.HomePage)instance).ViewModel;
        }
        private void set_395_HomePage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.Pages.HomePage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.Logic.ViewModels.HomePageViewModel)Value;
        }
        private object get_396_OpenCloseAnimation_OpenAnimation(object instance)
        {
            return (object) global::EvviNo.IntelligentHub.App.WinUI.DependencyObjects.OpenCloseAnimation.GetOpenAnimation((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_396_OpenCloseAnimation_OpenAnimation(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.DependencyObjects.OpenCloseAnimation.SetOpenAnimation((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::System.Boolean)Value);
        }
        private object get_397_OpenCloseAnimation_CloseAnimation(object instance)
        {
            return (object) global::EvviNo.IntelligentHub.App.WinUI.DependencyObjects.OpenCloseAnimation.GetCloseAnimation((global::Microsoft.UI.Xaml.DependencyObject)instance);
        }
        private void set_397_OpenCloseAnimation_CloseAnimation(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.DependencyObjects.OpenCloseAnimation.SetCloseAnimation((global::Microsoft.UI.Xaml.DependencyObject)instance, (global::System.Boolean)Value);
        }
        private object get_398_GbAppCatalogPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbAppCatalogPage)instance).ViewModel;
        }
        private void set_398_GbAppCatalogPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbAppCatalogPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbAppCatalogPageViewModel)Value;
        }
        private object get_399_GbFavoritesPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbFavoritesPage)instance).ViewModel;
        }
        private void set_399_GbFavoritesPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbFavoritesPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbFavoritesPageViewModel)Value;
        }
        private object get_400_GbNotificationsPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbNotificationsPage)instance).ViewModel;
        }
        private void set_400_GbNotificationsPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbNotificationsPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbNotificationsPageViewModel)Value;
        }
        private object get_401_GbPeoplePage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbPeoplePage)instance).ViewModel;
        }
        private void set_401_GbPeoplePage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbPeoplePage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbPeoplePageViewModel)Value;
        }
        private object get_402_GbSupportPage_ViewModel(object instance)
        {
            return (object) ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbSupportPage)instance).ViewModel;
        }
        private void set_402_GbSupportPage_ViewModel(object instance, object Value)
        {
            ((global::EvviNo.IntelligentHub.App.WinUI.Views.WebViews.GbSupportPage)instance).ViewModel = (global::EvviNo.IntelligentHub.App.WinUI.ViewModels.WebViews.GbSupportPageViewModel)Value;
        }
    }
}
