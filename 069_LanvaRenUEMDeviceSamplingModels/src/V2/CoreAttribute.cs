/*
 * Adds an optional LastSeenAt time to DeviceAttribute and nests one shared validator that checks
 * it with DateTimeBufferValidator.
 */
using System;
using LanvaRen.UEM.DeviceSampling.Models.PropertyValidators;
using FluentValidation;

namespace LanvaRen.UEM.DeviceSampling.Models.V2 
{
   /// <summary>
   /// Provides core Attributes details.
   /// </summary>
   [Serializable]
   public class CoreAttribute : DeviceAttribute
   {
      public DateTimeOffset? LastSeenAt { get; set; }

      internal sealed class Validator : AbstractValidator<CoreAttribute>
      {
         /// <summary>
         /// Built once by the static initializer; the private constructor stops other code from
         /// making more.
         /// </summary>
         internal static Validator Instance { get; } = new Validator();

         private Validator()
         {
            RuleFor(s => s.LastSeenAt).SetValidator(new DateTimeBufferValidator("LastSeenAt"));
         }
      }
   }
}
