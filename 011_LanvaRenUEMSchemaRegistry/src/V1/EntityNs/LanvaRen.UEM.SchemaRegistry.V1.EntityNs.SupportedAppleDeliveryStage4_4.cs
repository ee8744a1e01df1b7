using System;
using System.Collections.Concurrent;
using System.CodeDom.Compiler;
using System.Linq.Expressions;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Collections.Immutable;
using Avro;
using Avro.Specific;
using Avro.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ProtoBuf;
using ProtoBuf.Meta;
using Avro.File;

namespace LanvaRen.UEM.SchemaRegistry.V1.EntityNs
{
	[GeneratedCode("LanvaRen.UEM.CodeGen.AvroToCSharp.SourceGenerator", "8.2.9692.199")]
	public static class SupportedAppleDeliveryStageValidator
	{
		private static readonly ImmutableDictionary<SupportedAppleDeliveryStage, ImmutableHashSet<SupportedAppleDeliveryStage>> AllowedTransitions = new (SupportedAppleDeliveryStage, SupportedAppleDeliveryStage[])[]
		{
			(SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_PRE_ONBOARDING, new[] { SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_ONBOARDING }),
			(SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_ONBOARDING, new[] { SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE }),
			(SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE, new[] { SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_MAINTENANCE }),
			(SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_MAINTENANCE, new[] { SupportedAppleDeliveryStage.SUPPORTED_APPLE_DELIVERY_STAGE_RESOURCE }),
		}.ToImmutableDictionary(kvp => kvp.Item1, kvp => kvp.Item2.ToImmutableHashSet());
		public static bool IsValidTransition<TEntity>(Expression<Func<TEntity, SupportedAppleDeliveryStage>> expression, TEntity nextInstance, SupportedAppleDeliveryStage current, SupportedAppleDeliveryStage next) where TEntity : class, IValidatable
		{
			var errorMap = ((IValidatableInternal)nextInstance).ErrorMap;
			var key = ((MemberExpression)expression.Body).Member.GetAliasValueOrThrow();
			Validator.ValidateAllowedTransition(current, next, AllowedTransitions, errorMap, key);
			return errorMap.TryGetValue(key, out var value) && value != null ? value is string str && str.Length == 0 : true;
		}
		public static bool IsValidTransitionNullable<TEntity>(Expression<Func<TEntity, SupportedAppleDeliveryStage?>> expression, TEntity nextInstance, SupportedAppleDeliveryStage? current, SupportedAppleDeliveryStage? next) where TEntity : class, IValidatable
		{
			var errorMap = ((IValidatableInternal)nextInstance).ErrorMap;
			var key = ((MemberExpression)expression.Body).Member.GetAliasValueOrThrow();
			Validator.ValidateAllowedTransitionNullable(current, next, AllowedTransitions, errorMap, key);
			return errorMap.TryGetValue(key, out var value) && value != null ? value is string str && str.Length == 0 : true;
		}
	}
}
