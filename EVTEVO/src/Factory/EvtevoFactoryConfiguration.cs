/*
 * Builds the playback, recording and transcoding subsystems from a configuration that holds one
 * instantiation strategy per subsystem. EvtevoFactoryConfiguration defaults each strategy to a
 * lambda that constructs the Mock classes. EvtevoFactoryConfigurationAssembly instead loads a
 * named assembly and creates a named class by reflection. EvtevoSubsystemFactory calls the chosen
 * strategy's Instantiate and casts the result to the subsystem interface.
 */
using EVTEVO.Factory.Mocks;
using EVTEVO.Recording;
using EVTEVO.Playback;
using EVTEVO.Transcoding;
using System;

namespace EVTEVO.Factory
{
    /// <summary>
    /// Wraps a delegate, and each Instantiate call runs it again, so with the default lambdas every
    /// call yields a new object.
    /// </summary>
    public class EvtevoFactoryMockConstructor : IEvtevoCanInstantiate
    {
        private readonly Func<object> _func;
        public EvtevoFactoryMockConstructor(Func<object> func)
        {
            _func = func;
        }

        public object Instantiate()
        {
            return _func();
        }
    }

    public class EvtevoFactoryConfigurationAssembly : IEvtevoCanInstantiate
    {
        public EvtevoFactoryConfigurationAssembly(string assemblyName, string className)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; private set; }
        public string ClassName { get; private set; }

        public object Instantiate()
        {
            // Assembly.Load throws if the assembly cannot be found. CreateInstance returns null
            // when the class name matches no type in that assembly, and the factory then returns
            // null.
            return System.Reflection.Assembly.Load(AssemblyName).CreateInstance(ClassName);
        }
    }

    public class EvtevoFactoryConfiguration
    {
        public EvtevoFactoryConfiguration()
        {
            PlaybackSystem = new EvtevoFactoryMockConstructor(() =>
            {
                return new MockPlaybackSystem(new MockPlaybackConfiguration());
            });

            RecordingSystem = new EvtevoFactoryMockConstructor(() =>
            {
                return new MockRecordingSystem(new MockRecordingConfiguration());
            });

            TranscodingSystem = new EvtevoFactoryMockConstructor(() => 
            {
                return new MockTranscodingSystem();
            });
        }

        /// <summary>
        /// The setters are protected, so only a derived configuration can replace the default
        /// strategies.
        /// </summary>
        public IEvtevoCanInstantiate PlaybackSystem { get; protected set; }
        public IEvtevoCanInstantiate RecordingSystem { get; protected set; }
        public IEvtevoCanInstantiate TranscodingSystem { get; protected set; }
    }

    public class EvtevoSubsystemFactory
    {
        private EvtevoFactoryConfiguration _configuration;
        public EvtevoSubsystemFactory() : this (new EvtevoFactoryConfiguration()) { }

        public EvtevoSubsystemFactory(EvtevoFactoryConfiguration configuration)
        {
            if (configuration == null) throw new ArgumentNullException(nameof(configuration));
            _configuration = configuration;
        }

        public IEvtevoPlaybackSystem CreatePlaybackSubsystem()
        {
            // If a strategy returns an object of another type, this cast throws
            // InvalidCastException; a null result passes through as null.
            return (IEvtevoPlaybackSystem)_configuration.PlaybackSystem.Instantiate();
        }

        public IEvtevoRecordingSystem CreateRecordingSubsystem()
        {
            return (IEvtevoRecordingSystem)_configuration.RecordingSystem.Instantiate();
        }

        public IEvtevoTranscodingSystem CreateTranscodingSubsystem() 
        {
            return (IEvtevoTranscodingSystem)_configuration.TranscodingSystem.Instantiate();
        }
    }
}
