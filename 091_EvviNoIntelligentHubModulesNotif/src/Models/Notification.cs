using Newtonsoft.Json;
using System.Collections.Generic;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Notifications.Contract.Models
{
    /// <summary>
    /// Contains Notification related properties
    /// </summary>
    public class Notification
    {
        /// <summary>
        /// Gets or sets the created on.
        /// </summary>
        [JsonProperty(PropertyName = "created_at")]
        public string CreatedOn { get; set; }

        /// <summary>
        /// Gets or sets the updated on.
        /// </summary>
        [JsonProperty(PropertyName = "updated_at")]
        public string UpdatedOn { get; set; }

        /// <summary>
        /// Gets or sets the read on.
        /// </summary>
        [JsonProperty(PropertyName = "read_at")]
        public string ReadOn { get; set; }

        /// <summary>
        /// Gets or sets the user id.
        /// </summary>
        [JsonProperty(PropertyName = "user_id")]
        public string UserId { get; set; }

        /// <summary>
        /// Gets or sets the device id.
        /// </summary>
        [JsonProperty(PropertyName = "device_id")]
        public string DeviceId { get; set; }

        /// <summary>
        /// Gets or sets the notification id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string NotificationId { get; set; }

        /// <summary>
        /// Gets or sets the notification correlation id for multiple channel analytics.
        /// </summary>
        [JsonProperty(PropertyName = "ntf_correlation_id")]
        public string NotificationCorrelationId { get; set; }

        /// <summary>
        /// Gets or sets the notification name for multiple channel analytics.
        /// </summary>
        [JsonProperty(PropertyName = "notification_name")]
        public string NotificationName { get; set; }

        /// <summary>
        /// Gets or sets the created source for multiple channel analytics.
        /// </summary>
        [JsonProperty(PropertyName = "created_source")]
        public string CreatedSource { get; set; }

        /// <summary>
        /// Gets or sets the last action id.
        /// </summary>
        [JsonProperty(PropertyName = "last_action_id")]
        public string LastActionId { get; set; }

        /// <summary>
        /// Gets or sets the notification card.
        /// </summary>
        [JsonProperty(PropertyName = "notification_card")]
        public NotificationCard NotificationCard { get; set; }
    }

    /// <summary>
    /// Contains Notification Card properties.
    /// </summary>
    public class NotificationCard
    {
        /// <summary>
        /// Gets or sets the actions.
        /// </summary>
        [JsonProperty(PropertyName = "actions")]
        public IList<ButtonActions> Actions { get; set; }

        /// <summary>
        /// Gets or sets the banner.
        /// </summary>
        [JsonProperty(PropertyName = "banner")]
        public Banner Banner { get; set; }

        /// <summary>
        /// Gets or sets the body.
        /// </summary>
        [JsonProperty(PropertyName = "body")]
        public Body Body { get; set; }

        /// <summary>
        /// Gets or sets the due date.
        /// </summary>
        [JsonProperty(PropertyName = "due_date")]
        public string DueDate { get; set; }

        /// <summary>
        /// Gets or sets the header.
        /// </summary>
        [JsonProperty(PropertyName = "header")]
        public Header Header { get; set; }

        /// <summary>
        /// Gets or sets the links.
        /// </summary>
        [JsonProperty(PropertyName = "links")]
        public IList<Link> Links { get; set; }

        /// <summary>
        /// Gets or sets the priority.
        /// </summary>
        [JsonProperty(PropertyName = "importance")]
        public Priority? Priority { get; set; }

        /// <summary>
        /// Gets or sets the notification image URL.
        /// </summary>
        [JsonProperty(PropertyName = "image")]
        public Url NotificationImageUrl { get; set; }
    }

    /// <summary>
    /// Contains Header related properties
    /// </summary>
    public class Header
    {
        /// <summary>
        /// Gets or sets the title name.
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the sub title.
        /// </summary>
        [JsonProperty(PropertyName = "subtitle")]
        public IList<string> Subtitle { get; set; }
    }

    /// <summary>
    /// Contains Body related properties
    /// </summary>
    public class Body
    {
        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the description field.
        /// </summary>
        [JsonProperty(PropertyName = "fields")]
        public IList<DescriptionField> Fields { get; set; }
    }

    /// <summary>
    /// Contains Description Field related properties
    /// </summary>
    public class DescriptionField
    {
        /// <summary>
        /// Gets or sets the title name.
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public IList<AttachmentItem> Attachments { get; set; }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public IList<NewEntitlementContent> Content { get; set; }
    }

    /// <summary>
    /// Contains Button Actions related properties
    /// </summary>
    public class ButtonActions
    {
        /// <summary>
        /// Gets or sets the allow repeated.
        /// </summary>
        [JsonProperty(PropertyName = "allow_repeated")]
        public bool AllowRepeated { get; set; }

        /// <summary>
        /// Gets or sets the label full name.
        /// </summary>
        [JsonProperty(PropertyName = "completed_label")]
        public string LabelFullName { get; set; }

        /// <summary>
        /// Gets or sets the action key.
        /// </summary>
        [JsonProperty(PropertyName = "action_key")]
        public UserActionKey ActionKey { get; set; }

        /// <summary>
        /// Gets or sets the label.
        /// </summary>
        [JsonProperty(PropertyName = "label")]
        public string Label { get; set; }

        /// <summary>
        /// Gets or sets the one item of array to identify the position.
        /// </summary>
        [JsonProperty(PropertyName = "primary")]
        public bool IsPrimaryKey { get; set; }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        [JsonProperty(PropertyName = "url")]
        public Url Url { get; set; }

        /// <summary>
        /// Gets or sets the http type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string HttpType { get; set; }

        /// <summary>
        /// Gets or sets the user input.
        /// </summary>
        [JsonProperty(PropertyName = "user_input")]
        public IList<UserInput> UserInput { get; set; }

        /// <summary>
        /// Gets or sets the identifier.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the survey request.
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public SurveyRequest surveyRequest { get; set; }
    }

    /// <summary>
    /// Contains survey request related properties.
    /// </summary>
    public class SurveyRequest
    {
        /// <summary>
        /// Gets or sets the survey id.
        /// </summary>
        [JsonProperty("survey_id")]
        public string SurveyId { get; set; }

        /// <summary>
        /// Gets or sets the survey question identifiers.
        /// </summary>
        [JsonProperty("survey_question_identifiers")]
        public string SurveyQuestionIdentifiers { get; set; }

        /// <summary>
        /// Gets or sets the survey category.
        /// </summary>
        [JsonProperty("survey_category")]
        public string SurveyCategory { get; set; }

        /// <summary>
        /// Gets or sets the survey entity.
        /// </summary>
        [JsonProperty("survey_entity")]
        public string SurveyEntity { get; set; }

        /// <summary>
        /// Gets or sets the survey auth.
        /// </summary>
        [JsonProperty("survey_auth")]
        public string SurveyAuth { get; set; }

        /// <summary>
        /// Gets or sets the survey integration.
        /// </summary>
        [JsonProperty("survey_integration")]
        public string SurveyIntegration { get; set; }

        /// <summary>
        /// Gets or sets the survey locale.
        /// </summary>
        [JsonProperty("survey_locale")]
        public string SurveyLocale { get; set; }

        /// <summary>
        /// Gets or sets the survey name.
        /// </summary>
        [JsonProperty("survey_name")]
        public string SurveyName { get; set; }

        /// <summary>
        /// Gets or sets the answers.
        /// </summary>
        [JsonExtensionData]
        public Dictionary<string, object> Answers { get; set; } = new();
    }

    /// <summary>
    /// Contains Url related properties
    /// </summary>
    public class Url
    {
        /// <summary>
        /// Gets or sets the href.
        /// </summary>
        [JsonProperty(PropertyName = "href")]
        public string Href { get; set; }
    }

    /// <summary>
    /// Contains Attachment Item related properties
    /// </summary>
    public class AttachmentItem
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the title name.
        /// </summary>
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }

        /// <summary>
        /// Gets or sets the attachment name.
        /// </summary>
        [JsonProperty(PropertyName = "attachment_name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the attachment content type.
        /// </summary>
        [JsonProperty(PropertyName = "attachment_content_type")]
        public string ContentType { get; set; }

        /// <summary>
        /// Gets or sets the attachment content size.
        /// </summary>
        [JsonProperty(PropertyName = "attachment_content_length")]
        public long ContentSize { get; set; }

        /// <summary>
        /// Gets or sets the attachment URL.
        /// </summary>
        [JsonProperty(PropertyName = "attachment_url")]
        public string Url { get; set; }

        /// <summary>
        /// Gets or sets the attachment method.
        /// </summary>
        [JsonProperty(PropertyName = "attachment_method")]
        public string Method { get; set; }
    }

    /// <summary>
    /// Contains Link related properties
    /// </summary>
    public class Link
    {
        /// <summary>
        /// Gets or sets the href.
        /// </summary>
        [JsonProperty(PropertyName = "href")]
        public string Href { get; set; }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        [JsonProperty(PropertyName = "text")]
        public string Text { get; set; }
    }

    /// <summary>
    /// Contains Banner related properties
    /// </summary>
    public class Banner
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public IList<Item> Items { get; set; }
    }

    /// <summary>
    /// Contains Item related properties
    /// </summary>
    public class Item
    {
        /// <summary>
        /// Gets or sets the href.
        /// </summary>
        [JsonProperty(PropertyName = "href")]
        public string Href { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
    }

    /// <summary>
    /// Notification Actionable InApp Payload Definition
    /// </summary>
    public class NewEntitlementContent
    {
        /// <summary>
        /// Gets or sets an optional application name.
        /// </summary>
        [JsonProperty(PropertyName = "appName")]
        public string AppName { get; set; }

        /// <summary>
        /// Gets or sets an optional application type.
        /// </summary>
        [JsonProperty(PropertyName = "appType")]
        public string AppType { get; set; }

        /// <summary>
        /// Gets or sets an optional application identifier.
        /// </summary>
        [JsonProperty(PropertyName = "appId")]
        public string AppId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the new application is applicable.
        /// </summary>
        [JsonProperty(PropertyName = "isNewAppApplicable")]
        public bool IsNewAppApplicable { get; set; }

        /// <summary>
        /// Gets or sets an optional application icon URL.
        /// </summary>
        [JsonProperty(PropertyName = "iconUrl")]
        public string IconUrl { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether <em><see cref="NewEntitlementContent"/></em> is available.
        /// </summary>
        [JsonIgnore]
        public bool IsAvailable { get; set; } = true;

        /// <summary>
        /// Gets or sets the applicable device types.
        /// </summary>
        [JsonProperty(PropertyName = "applicableDeviceTypes")]
        public IList<string> ApplicableDeviceTypes { get; set; }
    }
}
