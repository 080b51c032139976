/*
 * Implements the START_TIMER and STOP_TIMER rule functions. Each receives a context value followed
 * by the timer name. It checks that the context is a ContextDescriptor and that the instance's
 * model definition lists a timer with that name, then returns the name. Neither method changes any
 * timer state itself; the returned name, typed as ResolutionType.Action and tagged with an Action
 * attribute, is the whole result. The shared constant counts the context values placed ahead of
 * the user's arguments.
 */
using Aldator.Modules.DigitalTwin.RulesEngine.Common.DataModel;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Aldator.Modules.DigitalTwin.RulesEngine.ModelParser.Functions
{
    /// <summary>
    /// The timer functions class.
    /// </summary>
    internal class TimerFunctions
    {
        /// <summary>
        /// This is the number of context values that precede the user's arguments. parameters[0]
        /// holds the ContextDescriptor, so the user's first argument sits at index 1, and the
        /// expected length is the user count plus this value.
        /// </summary>
        private const int _numberOfDTVariables = 1;

        /// <summary>
        /// Starts the timer with the given name.
        /// </summary>
        /// <param name="parameters">Only parameter: timer name.</param>
        /// <returns>A string denoting the timer name.</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception"></exception>
        [Name("START_TIMER")]
        [ReturnType(ResolutionType.Action)]
        [Parameter("timerName", ResolutionType.String, "The name of the timer to start.")]
        [Category(FunctionCategory.Timers)]
        [Action(DslAction.StartTimer)]
        [RequiresInstanceDetails]
        [Async]
        [Example("START_TIMER(\"MyTimer\")", "If a timer named 'MyTimer' exists, it starts its execution now (and every interval if recurring).")]
        [Description("Starts a timer defined in the model. If the timer is defined to be recurring at a given interval, the rules defined in the timer will execute at every interval. If it is set as a One-Time timer, it will be executed once after the provided interval.")]
        [Remarks("If a timer is already started when START_TIMER is called, nothing happens.")]
        [Remarks("If a timer is set to auto-start, there is no need to explicitly call START_TIMER, as the timer will be started when the instance is created.")]
        [Remarks("Note that in the Development Tool, timers are not active and are tested indivually in the Test tab.")]
        public static async Task<Object> StartTimer(params object[] parameters)
        {
            var numberOfParameters = 1;

            // A call with one user argument arrives as two values, so any other length is
            // rejected. The message reports only the count the user supplies.
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {numberOfParameters} parameter");
            }

            // The as cast yields null both for a missing context and for a value of any other
            // type. Both cases throw a plain Exception rather than an ArgumentException.
            var context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("The context descriptor is not configured.");
            }

            var timerName = parameters[1].ToString();

            // Names are compared with ==, which is ordinal and case-sensitive, so "mytimer" does
            // not find "MyTimer". When several timers share a name the first is taken, though only
            // its existence matters.
            var timer = context.DigitalTwinInstance.ModelDefinition.TimerDefinitions.FirstOrDefault(t => t.Name == timerName);

            if (timer == null)
            {
                throw new ArgumentException($"No timer named '{timerName}' could be found in the model definition.");
            }

            // The method contains no await, so the returned task is already completed when the
            // method returns.
            return timerName;
        }

        /// <summary>
        /// Stops the timer with the given name.
        /// </summary>
        /// <param name="parameters">Only parameter: timer name.</param>
        /// <returns>A string denoting the timer name.</returns>
        /// <exception cref="ArgumentException"></exception>
        /// <exception cref="Exception"></exception>
        [Name("STOP_TIMER")]
        [ReturnType(ResolutionType.Action)]
        [Parameter("timerName", ResolutionType.String, "The name of the timer to stop.")]
        [Category(FunctionCategory.Timers)]
        [Action(DslAction.StopTimer)]
        [RequiresInstanceDetails]
        [Example("STOP_TIMER(\"MyTimer\")", "If a timer named 'MyTimer' exists, it stops its execution now. If the timer had not been started, nothing happens.")]
        [Description("Stops a timer defined in the model. It will be stopped immediately.")]
        [Remarks("Note that in the Development Tool, timers are not active and are tested indivually in the Test tab.")]
        public static Object StopTimer(params object[] parameters)
        {
            var numberOfParameters = 1;
            // As in START_TIMER, the expected length is one user argument plus the context value
            // at index 0.
            if (parameters.Length != numberOfParameters + _numberOfDTVariables)
            {
                throw new ArgumentException($"The function takes {numberOfParameters} parameter");
            }

            var context = parameters[0] as ContextDescriptor;
            if (context == null)
            {
                throw new Exception("The context descriptor is not configured.");
            }

            var timerName = parameters[1].ToString();

            // The lookup is the same ordinal, case-sensitive existence check as in START_TIMER, so
            // stopping an undefined timer throws instead of doing nothing.
            var timer = context.DigitalTwinInstance.ModelDefinition.TimerDefinitions.FirstOrDefault(t => t.Name == timerName);

            if (timer == null)
            {
                throw new ArgumentException($"No timer named '{timerName}' could be found in the model definition.");
            }

            // This method is synchronous, unlike START_TIMER, so the name is returned directly
            // rather than inside a task.
            return timerName;
        }
    }
}
