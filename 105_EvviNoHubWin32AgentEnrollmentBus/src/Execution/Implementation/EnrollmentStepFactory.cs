/*
 * Resolves step handlers and step input handlers from the service provider by a string key built
 * from the step's enum name. For example, GDPRStep gives "EnrollmentStep.GDPRStep" for its handler
 * and "EnrollmentStep.InputHandler.GDPRStep" for its input handler.
 */
using System;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.DataFeeder.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    /// <seealso cref="Execution.Abstract.IEnrollmentStepFactory" />
    public class EnrollmentStepFactory : IEnrollmentStepFactory
    {
        private readonly IServiceProvider serviceProvider;
        public EnrollmentStepFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Handlers must be registered as EnrollmentStepHandler under "EnrollmentStep." plus the
        /// member name, and input handlers as IHandleStepInput under the longer key.
        /// </summary>
        public IHandleEnrollmentStep GetEnrollmentStepHandler(EnrollmentStep enrollmentStep)
        {
            return this.serviceProvider.GetService<EnrollmentStepHandler>(
                $"EnrollmentStep.{enrollmentStep}");
        }

        public IHandleStepInput GetEnrollmentStepInputHandler(EnrollmentStep enrollmentStep)
        {
            return this.serviceProvider.GetService<IHandleStepInput>(
                $"EnrollmentStep.InputHandler.{enrollmentStep}");
        }
    }
}
