#pragma warning disable 1591

namespace EvviNo.IntelligentHub.App.WinUI.EvviNo_IntelligentHub_App_WinUI_XamlTypeInfo
{
    internal partial class XamlTypeInfoProvider
    {
        // Get the value of AnimatedVisuals.Launcher_loading_Dark.Markers.
        private object get_169_Launcher_loading_Dark_Markers(object instance)
        {
            global::AnimatedVisuals.Launcher_loading_Dark that = (global::AnimatedVisuals.Launcher_loading_Dark)instance;
            return that.Markers;
        }
        // Get the value of AnimatedVisuals.Launcher_loading.IsImageLoadingAsynchronous.
        private object get_170_Launcher_loading_IsImageLoadingAsynchronous(object instance)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            return that.IsImageLoadingAsynchronous;
        }
        // Set the value of AnimatedVisuals.Launcher_loading.IsImageLoadingAsynchronous.
        private void set_170_Launcher_loading_IsImageLoadingAsynchronous(object instance, object Value)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            that.IsImageLoadingAsynchronous = (global::System.Boolean)Value;
        }
        // Get the value of AnimatedVisuals.Launcher_loading.IsImageLoadingCompleted.
        private object get_171_Launcher_loading_IsImageLoadingCompleted(object instance)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            return that.IsImageLoadingCompleted;
        }
        // Get the value of AnimatedVisuals.Launcher_loading.FrameCount.
        private object get_172_Launcher_loading_FrameCount(object instance)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            return that.FrameCount;
        }
        // Get the value of AnimatedVisuals.Launcher_loading.Framerate.
        private object get_173_Launcher_loading_Framerate(object instance)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            return that.Framerate;
        }
        // Get the value of AnimatedVisuals.Launcher_loading.Duration.
        private object get_174_Launcher_loading_Duration(object instance)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            return that.Duration;
        }
        // Get the value of AnimatedVisuals.Launcher_loading.Markers.
        private object get_175_Launcher_loading_Markers(object instance)
        {
            global::AnimatedVisuals.Launcher_loading that = (global::AnimatedVisuals.Launcher_loading)instance;
            return that.Markers;
        }
        // Get the value of CommunityToolkit.WinUI.UI.Effects.Shadow.
        private object get_176_Effects_Shadow(object instance)
        {
            return global::CommunityToolkit.WinUI.UI.Effects.GetShadow((global::Microsoft.UI.Xaml.FrameworkElement) instance);
        }
        // Set the value of CommunityToolkit.WinUI.UI.Effects.Shadow.
        private void set_176_Effects_Shadow(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.Effects.SetShadow((global::Microsoft.UI.Xaml.FrameworkElement) instance, (global::CommunityToolkit.WinUI.UI.AttachedShadowBase) Value);
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.BlurRadius.
        private object get_177_AttachedShadowBase_BlurRadius(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            return that.BlurRadius;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.BlurRadius.
        private void set_177_AttachedShadowBase_BlurRadius(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            that.BlurRadius = (global::System.Double)Value;
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.Opacity.
        private object get_178_AttachedShadowBase_Opacity(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            return that.Opacity;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.Opacity.
        private void set_178_AttachedShadowBase_Opacity(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            that.Opacity = (global::System.Double)Value;
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.Color.
        private object get_179_AttachedShadowBase_Color(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            return that.Color;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.Color.
        private void set_179_AttachedShadowBase_Color(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            that.Color = (global::Windows.UI.Color)Value;
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedDropShadow.CastTo.
        private object get_180_AttachedDropShadow_CastTo(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedDropShadow that = (global::CommunityToolkit.WinUI.UI.AttachedDropShadow)instance;
            return that.CastTo;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedDropShadow.CastTo.
        private void set_180_AttachedDropShadow_CastTo(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedDropShadow that = (global::CommunityToolkit.WinUI.UI.AttachedDropShadow)instance;
            that.CastTo = (global::Microsoft.UI.Xaml.FrameworkElement)Value;
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedDropShadow.IsMasked.
        private object get_181_AttachedDropShadow_IsMasked(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedDropShadow that = (global::CommunityToolkit.WinUI.UI.AttachedDropShadow)instance;
            return that.IsMasked;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedDropShadow.IsMasked.
        private void set_181_AttachedDropShadow_IsMasked(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedDropShadow that = (global::CommunityToolkit.WinUI.UI.AttachedDropShadow)instance;
            that.IsMasked = (global::System.Boolean)Value;
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedDropShadow.CornerRadius.
        private object get_182_AttachedDropShadow_CornerRadius(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedDropShadow that = (global::CommunityToolkit.WinUI.UI.AttachedDropShadow)instance;
            return that.CornerRadius;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedDropShadow.CornerRadius.
        private void set_182_AttachedDropShadow_CornerRadius(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedDropShadow that = (global::CommunityToolkit.WinUI.UI.AttachedDropShadow)instance;
            that.CornerRadius = (global::System.Double)Value;
        }
        // Get the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.Offset.
        private object get_183_AttachedShadowBase_Offset(object instance)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            return that.Offset;
        }
        // Set the value of CommunityToolkit.WinUI.UI.AttachedShadowBase.Offset.
        private void set_183_AttachedShadowBase_Offset(object instance, object Value)
        {
            global::CommunityToolkit.WinUI.UI.AttachedShadowBase that = (global::CommunityToolkit.WinUI.UI.AttachedShadowBase)instance;
            that.Offset = (global::System.String)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.EmptyStateTemplate.
        private object get_184_SearchItemTemplateSelector_EmptyStateTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.EmptyStateTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.EmptyStateTemplate.
        private void set_184_SearchItemTemplateSelector_EmptyStateTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.EmptyStateTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.ErrorStateTemplate.
        private object get_185_SearchItemTemplateSelector_ErrorStateTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.ErrorStateTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.ErrorStateTemplate.
        private void set_185_SearchItemTemplateSelector_ErrorStateTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.ErrorStateTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.EmptyListStateTemplate.
        private object get_186_SearchItemTemplateSelector_EmptyListStateTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.EmptyListStateTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.EmptyListStateTemplate.
        private void set_186_SearchItemTemplateSelector_EmptyListStateTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.EmptyListStateTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.LoadingStateTemplate.
        private object get_187_SearchItemTemplateSelector_LoadingStateTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.LoadingStateTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.LoadingStateTemplate.
        private void set_187_SearchItemTemplateSelector_LoadingStateTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.LoadingStateTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.OverallSummaryTemplate.
        private object get_188_SearchItemTemplateSelector_OverallSummaryTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.OverallSummaryTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.OverallSummaryTemplate.
        private void set_188_SearchItemTemplateSelector_OverallSummaryTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.OverallSummaryTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.SummaryTemplate.
        private object get_189_SearchItemTemplateSelector_SummaryTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.SummaryTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.SummaryTemplate.
        private void set_189_SearchItemTemplateSelector_SummaryTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.SummaryTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.AppTileEntitlementTemplate.
        private object get_190_SearchItemTemplateSelector_AppTileEntitlementTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.AppTileEntitlementTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.AppTileEntitlementTemplate.
        private void set_190_SearchItemTemplateSelector_AppTileEntitlementTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.AppTileEntitlementTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.CategoryAppsSectionTemplate.
        private object get_191_SearchItemTemplateSelector_CategoryAppsSectionTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            return that.CategoryAppsSectionTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector.CategoryAppsSectionTemplate.
        private void set_191_SearchItemTemplateSelector_CategoryAppsSectionTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SearchItemTemplateSelector)instance;
            that.CategoryAppsSectionTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.PageTitle.
        private object get_192_PageHeader_PageTitle(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.PageTitle;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.PageTitle.
        private void set_192_PageHeader_PageTitle(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.PageTitle = (global::System.String)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.DisplaySearchBox.
        private object get_193_PageHeader_DisplaySearchBox(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.DisplaySearchBox;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.DisplaySearchBox.
        private void set_193_PageHeader_DisplaySearchBox(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.DisplaySearchBox = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.RefreshInProgress.
        private object get_194_PageHeader_RefreshInProgress(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.RefreshInProgress;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.RefreshInProgress.
        private void set_194_PageHeader_RefreshInProgress(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.RefreshInProgress = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.DisplayRefreshButton.
        private object get_195_PageHeader_DisplayRefreshButton(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.DisplayRefreshButton;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.DisplayRefreshButton.
        private void set_195_PageHeader_DisplayRefreshButton(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.DisplayRefreshButton = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.ItemsSource.
        private object get_196_PageHeader_ItemsSource(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.ItemsSource;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.ItemsSource.
        private void set_196_PageHeader_ItemsSource(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.ItemsSource = (global::System.Collections.ObjectModel.ObservableCollection<global::System.Object>)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.SearchResults.
        private object get_197_PageHeader_SearchResults(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.SearchResults;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.SearchResults.
        private void set_197_PageHeader_SearchResults(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.SearchResults = (global::System.Collections.ObjectModel.ObservableCollection<global::System.Object>)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.PlaceHolderText.
        private object get_198_PageHeader_PlaceHolderText(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.PlaceHolderText;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.SearchType.
        private object get_199_PageHeader_SearchType(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            return that.SearchType;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader.SearchType.
        private void set_199_PageHeader_SearchType(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PageHeader)instance;
            that.SearchType = (global::System.Nullable<global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SearchType>)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview.ShowCustomizationPills.
        private object get_200_PagePreview_ShowCustomizationPills(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview)instance;
            return that.ShowCustomizationPills;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview.ShowCustomizationPills.
        private void set_200_PagePreview_ShowCustomizationPills(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview)instance;
            that.ShowCustomizationPills = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview.ShowPromoTiles.
        private object get_201_PagePreview_ShowPromoTiles(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview)instance;
            return that.ShowPromoTiles;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview.ShowPromoTiles.
        private void set_201_PagePreview_ShowPromoTiles(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview)instance;
            that.ShowPromoTiles = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview.PreviewAppTileItems.
        private object get_202_PagePreview_PreviewAppTileItems(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.PagePreview)instance;
            return that.PreviewAppTileItems;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.SplitButton.Command.
        private object get_203_SplitButton_Command(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.SplitButton that = (global::Microsoft.UI.Xaml.Controls.SplitButton)instance;
            return that.Command;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.SplitButton.Command.
        private void set_203_SplitButton_Command(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.SplitButton that = (global::Microsoft.UI.Xaml.Controls.SplitButton)instance;
            that.Command = (global::System.Windows.Input.ICommand)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.SplitButton.CommandParameter.
        private object get_204_SplitButton_CommandParameter(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.SplitButton that = (global::Microsoft.UI.Xaml.Controls.SplitButton)instance;
            return that.CommandParameter;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.SplitButton.CommandParameter.
        private void set_204_SplitButton_CommandParameter(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.SplitButton that = (global::Microsoft.UI.Xaml.Controls.SplitButton)instance;
            that.CommandParameter = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.SplitButton.Flyout.
        private object get_205_SplitButton_Flyout(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.SplitButton that = (global::Microsoft.UI.Xaml.Controls.SplitButton)instance;
            return that.Flyout;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.SplitButton.Flyout.
        private void set_205_SplitButton_Flyout(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.SplitButton that = (global::Microsoft.UI.Xaml.Controls.SplitButton)instance;
            that.Flyout = (global::Microsoft.UI.Xaml.Controls.Primitives.FlyoutBase)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.SelectedSortValue.
        private object get_206_SortingDropdown_SelectedSortValue(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            return that.SelectedSortValue;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.SelectedSortValue.
        private void set_206_SortingDropdown_SelectedSortValue(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            that.SelectedSortValue = (global::EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.SortOrder)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.ShowCustomSortInMenu.
        private object get_207_SortingDropdown_ShowCustomSortInMenu(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            return that.ShowCustomSortInMenu;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.ShowCustomSortInMenu.
        private void set_207_SortingDropdown_ShowCustomSortInMenu(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            that.ShowCustomSortInMenu = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.IsCustomSort.
        private object get_208_SortingDropdown_IsCustomSort(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            return that.IsCustomSort;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.IsCustomSort.
        private void set_208_SortingDropdown_IsCustomSort(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            that.IsCustomSort = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.IsReorderEnabled.
        private object get_209_SortingDropdown_IsReorderEnabled(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            return that.IsReorderEnabled;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown.IsReorderEnabled.
        private void set_209_SortingDropdown_IsReorderEnabled(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SortingDropdown)instance;
            that.IsReorderEnabled = (global::System.Boolean)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.RadioTemplate.
        private object get_210_SurveyQuestionTemplateSelector_RadioTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            return that.RadioTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.RadioTemplate.
        private void set_210_SurveyQuestionTemplateSelector_RadioTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            that.RadioTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.CheckboxTemplate.
        private object get_211_SurveyQuestionTemplateSelector_CheckboxTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            return that.CheckboxTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.CheckboxTemplate.
        private void set_211_SurveyQuestionTemplateSelector_CheckboxTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            that.CheckboxTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.RatingTemplate.
        private object get_212_SurveyQuestionTemplateSelector_RatingTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            return that.RatingTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.RatingTemplate.
        private void set_212_SurveyQuestionTemplateSelector_RatingTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            that.RatingTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.TextTemplate.
        private object get_213_SurveyQuestionTemplateSelector_TextTemplate(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            return that.TextTemplate;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector.TextTemplate.
        private void set_213_SurveyQuestionTemplateSelector_TextTemplate(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector that = (global::EvviNo.IntelligentHub.App.WinUI.Selectors.SurveyQuestionTemplateSelector)instance;
            that.TextTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.Items.
        private object get_214_RadioButtons_Items(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.Items;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.ItemsSource.
        private object get_215_RadioButtons_ItemsSource(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.ItemsSource;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.ItemsSource.
        private void set_215_RadioButtons_ItemsSource(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.ItemsSource = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.ItemTemplate.
        private object get_216_RadioButtons_ItemTemplate(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.ItemTemplate;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.ItemTemplate.
        private void set_216_RadioButtons_ItemTemplate(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.ItemTemplate = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.Header.
        private object get_217_RadioButtons_Header(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.Header;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.Header.
        private void set_217_RadioButtons_Header(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.Header = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.HeaderTemplate.
        private object get_218_RadioButtons_HeaderTemplate(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.HeaderTemplate;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.HeaderTemplate.
        private void set_218_RadioButtons_HeaderTemplate(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.HeaderTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.MaxColumns.
        private object get_219_RadioButtons_MaxColumns(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.MaxColumns;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.MaxColumns.
        private void set_219_RadioButtons_MaxColumns(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.MaxColumns = (global::System.Int32)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.SelectedIndex.
        private object get_220_RadioButtons_SelectedIndex(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.SelectedIndex;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.SelectedIndex.
        private void set_220_RadioButtons_SelectedIndex(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.SelectedIndex = (global::System.Int32)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.RadioButtons.SelectedItem.
        private object get_221_RadioButtons_SelectedItem(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            return that.SelectedItem;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.RadioButtons.SelectedItem.
        private void set_221_RadioButtons_SelectedItem(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.RadioButtons that = (global::Microsoft.UI.Xaml.Controls.RadioButtons)instance;
            that.SelectedItem = (global::System.Object)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl.ImagePath.
        private object get_222_SvgImageResourceControl_ImagePath(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl)instance;
            return that.ImagePath;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl.ImagePath.
        private void set_222_SvgImageResourceControl_ImagePath(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl)instance;
            that.ImagePath = (global::System.String)Value;
        }
        // Get the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl.ImageColor.
        private object get_223_SvgImageResourceControl_ImageColor(object instance)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl)instance;
            return that.ImageColor;
        }
        // Set the value of EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl.ImageColor.
        private void set_223_SvgImageResourceControl_ImageColor(object instance, object Value)
        {
            global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl that = (global::EvviNo.IntelligentHub.App.WinUI.UserControls.SvgImageResourceControl)instance;
            that.ImageColor = (global::Microsoft.UI.Xaml.Media.SolidColorBrush)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.CompactPaneLength.
        private object get_224_NavigationViewItem_CompactPaneLength(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.CompactPaneLength;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.HasUnrealizedChildren.
        private object get_225_NavigationViewItem_HasUnrealizedChildren(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.HasUnrealizedChildren;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.HasUnrealizedChildren.
        private void set_225_NavigationViewItem_HasUnrealizedChildren(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.HasUnrealizedChildren = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.Icon.
        private object get_226_NavigationViewItem_Icon(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.Icon;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.Icon.
        private void set_226_NavigationViewItem_Icon(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.Icon = (global::Microsoft.UI.Xaml.Controls.IconElement)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.InfoBadge.
        private object get_227_NavigationViewItem_InfoBadge(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.InfoBadge;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.InfoBadge.
        private void set_227_NavigationViewItem_InfoBadge(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.InfoBadge = (global::Microsoft.UI.Xaml.Controls.InfoBadge)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.IsChildSelected.
        private object get_228_NavigationViewItem_IsChildSelected(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.IsChildSelected;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.IsChildSelected.
        private void set_228_NavigationViewItem_IsChildSelected(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.IsChildSelected = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.IsExpanded.
        private object get_229_NavigationViewItem_IsExpanded(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.IsExpanded;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.IsExpanded.
        private void set_229_NavigationViewItem_IsExpanded(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.IsExpanded = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItems.
        private object get_230_NavigationViewItem_MenuItems(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.MenuItems;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItemsSource.
        private object get_231_NavigationViewItem_MenuItemsSource(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.MenuItemsSource;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.MenuItemsSource.
        private void set_231_NavigationViewItem_MenuItemsSource(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.MenuItemsSource = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.SelectsOnInvoked.
        private object get_232_NavigationViewItem_SelectsOnInvoked(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            return that.SelectsOnInvoked;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItem.SelectsOnInvoked.
        private void set_232_NavigationViewItem_SelectsOnInvoked(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItem that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItem)instance;
            that.SelectsOnInvoked = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationViewItemBase.IsSelected.
        private object get_233_NavigationViewItemBase_IsSelected(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase)instance;
            return that.IsSelected;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationViewItemBase.IsSelected.
        private void set_233_NavigationViewItemBase_IsSelected(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase that = (global::Microsoft.UI.Xaml.Controls.NavigationViewItemBase)instance;
            that.IsSelected = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.IsBackButtonVisible.
        private object get_234_NavigationView_IsBackButtonVisible(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.IsBackButtonVisible;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.IsBackButtonVisible.
        private void set_234_NavigationView_IsBackButtonVisible(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.IsBackButtonVisible = (global::Microsoft.UI.Xaml.Controls.NavigationViewBackButtonVisible)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.IsSettingsVisible.
        private object get_235_NavigationView_IsSettingsVisible(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.IsSettingsVisible;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.IsSettingsVisible.
        private void set_235_NavigationView_IsSettingsVisible(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.IsSettingsVisible = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.IsBackEnabled.
        private object get_236_NavigationView_IsBackEnabled(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.IsBackEnabled;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.IsBackEnabled.
        private void set_236_NavigationView_IsBackEnabled(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.IsBackEnabled = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.CompactPaneLength.
        private object get_237_NavigationView_CompactPaneLength(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.CompactPaneLength;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.CompactPaneLength.
        private void set_237_NavigationView_CompactPaneLength(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.CompactPaneLength = (global::System.Double)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.OpenPaneLength.
        private object get_238_NavigationView_OpenPaneLength(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.OpenPaneLength;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.OpenPaneLength.
        private void set_238_NavigationView_OpenPaneLength(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.OpenPaneLength = (global::System.Double)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.CompactModeThresholdWidth.
        private object get_239_NavigationView_CompactModeThresholdWidth(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.CompactModeThresholdWidth;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.CompactModeThresholdWidth.
        private void set_239_NavigationView_CompactModeThresholdWidth(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.CompactModeThresholdWidth = (global::System.Double)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.ExpandedModeThresholdWidth.
        private object get_240_NavigationView_ExpandedModeThresholdWidth(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.ExpandedModeThresholdWidth;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.ExpandedModeThresholdWidth.
        private void set_240_NavigationView_ExpandedModeThresholdWidth(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.ExpandedModeThresholdWidth = (global::System.Double)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.PaneDisplayMode.
        private object get_241_NavigationView_PaneDisplayMode(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.PaneDisplayMode;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.PaneDisplayMode.
        private void set_241_NavigationView_PaneDisplayMode(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.PaneDisplayMode = (global::Microsoft.UI.Xaml.Controls.NavigationViewPaneDisplayMode)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.IsPaneVisible.
        private object get_242_NavigationView_IsPaneVisible(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.IsPaneVisible;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.IsPaneVisible.
        private void set_242_NavigationView_IsPaneVisible(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.IsPaneVisible = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.IsPaneToggleButtonVisible.
        private object get_243_NavigationView_IsPaneToggleButtonVisible(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.IsPaneToggleButtonVisible;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.IsPaneToggleButtonVisible.
        private void set_243_NavigationView_IsPaneToggleButtonVisible(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.IsPaneToggleButtonVisible = (global::System.Boolean)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.MenuItemsSource.
        private object get_244_NavigationView_MenuItemsSource(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.MenuItemsSource;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.MenuItemsSource.
        private void set_244_NavigationView_MenuItemsSource(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.MenuItemsSource = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.MenuItemTemplate.
        private object get_245_NavigationView_MenuItemTemplate(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.MenuItemTemplate;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.MenuItemTemplate.
        private void set_245_NavigationView_MenuItemTemplate(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.MenuItemTemplate = (global::Microsoft.UI.Xaml.DataTemplate)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.PaneToggleButtonStyle.
        private object get_246_NavigationView_PaneToggleButtonStyle(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.PaneToggleButtonStyle;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.PaneToggleButtonStyle.
        private void set_246_NavigationView_PaneToggleButtonStyle(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.PaneToggleButtonStyle = (global::Microsoft.UI.Xaml.Style)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.FooterMenuItemsSource.
        private object get_247_NavigationView_FooterMenuItemsSource(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.FooterMenuItemsSource;
        }
        // Set the value of Microsoft.UI.Xaml.Controls.NavigationView.FooterMenuItemsSource.
        private void set_247_NavigationView_FooterMenuItemsSource(object instance, object Value)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            that.FooterMenuItemsSource = (global::System.Object)Value;
        }
        // Get the value of Microsoft.UI.Xaml.Controls.NavigationView.SelectedItem.
        private object get_248_NavigationView_SelectedItem(object instance)
        {
            global::Microsoft.UI.Xaml.Controls.NavigationView that = (global::Microsoft.UI.Xaml.Controls.NavigationView)instance;
            return that.SelectedItem;
        }
    }
}

#pragma warning restore 1591
