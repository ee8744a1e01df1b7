using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.CodeDom.Compiler;
using LanvaRen.UEM.Messaging;
using Avro.Generic;
using Avro.Specific;
using LanvaRen.UEM.SchemaRegistry;
namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public static class DeviceDeliveryStageValidator
	{
		static readonly ImmutableDictionary<DeviceDeliveryStage, ImmutableHashSet<DeviceDeliveryStage>> AllowedTransitions = new Dictionary<DeviceDeliveryStage, ImmutableHashSet<DeviceDeliveryStage>>
		{
			{ DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_PRE_ONBOARDING, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_ONBOARDING }) },
			{ DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_ONBOARDING, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE }) },
			{ DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_MAINTENANCE }) },
			{ DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_MAINTENANCE, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE }) },
			{ DeviceDeliveryStage.SUPPORTED_ANDROID_DELIVERY_STAGE_ONBOARDING, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_ANDROID_DELIVERY_STAGE_RESOURCE }) },
			{ DeviceDeliveryStage.SUPPORTED_ANDROID_DELIVERY_STAGE_RESOURCE, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_ANDROID_DELIVERY_STAGE_MAINTENANCE }) },
			{ DeviceDeliveryStage.SUPPORTED_ANDROID_DELIVERY_STAGE_MAINTENANCE, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_ANDROID_DELIVERY_STAGE_RESOURCE }) },
			{ DeviceDeliveryStage.SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_ONBOARDING, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_APPLE_OS_X_DELIVERY_STAGE_RESOURCE }) },
			{ DeviceDeliveryStage.SUPPORTED_WIN_RT_DELIVERY_STAGE_ONBOARDING, ImmutableHashSet.CreateRange(new [] { DeviceDeliveryStage.SUPPORTED_WIN_RT_DELIVERY_STAGE_RESOURCE }) },
		}.ToImmutableDictionary();
		public static bool IsValidTransition<TEntity>(System.Linq.Expressions.Expression<Func<TEntity, DeviceDeliveryStage>> expression, TEntity nextInstance, DeviceDeliveryStage current, DeviceDeliveryStage next) where TEntity : class, IValidatable
		{
			IDictionary<string, object> errorMap = ((IValidatableInternal)nextInstance).ErrorMap;
			var member = (System.Linq.Expressions.MemberExpression)expression.Body;
			string propertyName = member.Member.GetAliasValueOrThrow();
			Validator.ValidateAllowedTransition(current, next, AllowedTransitions, errorMap, propertyName);
			return !(errorMap.TryGetValue(propertyName, out object error) && error != null) || object.Equals(error, string.Empty);
		}
		public static bool IsValidTransitionNullable<TEntity>(System.Linq.Expressions.Expression<Func<TEntity, DeviceDeliveryStage?>> expression, TEntity nextInstance, DeviceDeliveryStage? current, DeviceDeliveryStage? next) where TEntity : class, IValidatable
		{
			IDictionary<string, object> errorMap = ((IValidatableInternal)nextInstance).ErrorMap;
			var member = (System.Linq.Expressions.MemberExpression)expression.Body;
			string propertyName = member.Member.GetAliasValueOrThrow();
			Validator.ValidateAllowedTransitionNullable(current, next, AllowedTransitions, errorMap, propertyName);
			return !(errorMap.TryGetValue(propertyName, out object error) && error != null) || object.Equals(error, string.Empty);
		} 
	}
}
