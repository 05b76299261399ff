/*
 * Records command events as one JSON line each into a file whose name comes from settings. It can
 * save that file's text to a path, to a settings key, or back to a listener as an event. Recording
 * is on only while the command player is disabled or unloaded. Each state change raises a handled
 * CommandRecorderStateEvent, and an unhandled one is answered with the current state. Entering
 * Record creates the file through Reset, which first saves any existing recording as an autosave
 * and then empties the file.
 */
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using UnityEngine;
using BRIREVAN.Events;
using BRIREVAN.Serializers;
using BRIREVAN.UI;
using System.Runtime.Serialization.Formatters;

namespace BRIREVAN.Commands
{
    public class CommandRecorder : EventHandler, IResetable
    {
        public JsonSerializerSettings SerializerSettings
        {
            get
            {
                return GetSerializerSettings();
            }
        }

        /// <summary>
        /// Cached in OnEnable from SerializerSettings, which builds a new instance on each read;
        /// Write(CommandEvent) uses this cached copy.
        /// </summary>
        protected JsonSerializerSettings serializerSettings;

        /// <summary>
        /// Starts at Record without checking the file; the file checks run only when State is set.
        /// </summary>
        protected CommandRecorderState state = CommandRecorderState.Record;
        public CommandRecorderState State
        {
            get
            {
                return GetState();
            }
            set
            {
                SetState(value);
            }
        }

        /// <summary>
        /// Recording file path, computed from settings on every read.
        /// </summary>
        public static string Filename
        {
            get
            {
                return Settings.FilenameFromKey(SettingsKey.Recorder, ".txt");
            }
        }

        protected override void OnEnable()
        {
            Log.Debug(string.Format("CommandRecorder.OnEnable() this={0}", this));
            base.OnEnable();

            serializerSettings = SerializerSettings;
        }

        protected virtual void OnDestroy()
        {
            Log.Debug(string.Format("CommandRecorder.OnDestroy() this={0}", this));
        }

        public override void SubscribeEvents()
        {
            Log.Debug(string.Format("CommandRecorder.SubscribeEvents()"));

            Events.AddListener<CommandRecorderStateEvent>(OnCommandRecorderState);
            Events.AddListener<CommandRecorderSaveEvent>(OnCommandRecorderSave);
            Events.AddListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        public override void UnsubscribeEvents()
        {
            Log.Debug(string.Format("CommandRecorder.UnsubscribeEvents()"));

            Events.RemoveListener<CommandRecorderStateEvent>(OnCommandRecorderState);
            Events.RemoveListener<CommandRecorderSaveEvent>(OnCommandRecorderSave);
            Events.RemoveListener<CommandPlayerStateEvent>(OnCommandPlayerState);
        }

        /// <summary>
        /// Turns recording off whenever a recording is loaded or playing, so Write calls do nothing
        /// until the player reports Disabled or Unloaded again.
        /// </summary>
        private void OnCommandPlayerState(CommandPlayerStateEvent e)
        {
            if (e.Handled)
            {
                Log.Debug(string.Format("CommandRecorder.OnCommandPlayerState(e: {0})", e));

                switch (e.State)
                {
                    case CommandPlayerState.Disabled:
                    case CommandPlayerState.Unloaded:
                        State = CommandRecorderState.Record;
                        break;

                    default:
                        State = CommandRecorderState.Disabled;
                        break;
                }
            }
        }

        /// <summary>
        /// Unhandled save events are requests. The handled events that Save raises as its answer
        /// are ignored here, so they do not trigger another save.
        /// </summary>
        protected virtual void OnCommandRecorderSave(CommandRecorderSaveEvent e)
        {
            if (!e.Handled)
            {
                Log.Debug(string.Format("CommandRecorder.OnCommandRecorderSave(e: {0})", e));
                Save(e.Filename, e);
            }
        }

        /// <summary>
        /// Answers a state query with a handled event carrying the stored field. Because that
        /// answer is handled, this listener skips it and no loop forms.
        /// </summary>
        protected virtual void OnCommandRecorderState(CommandRecorderStateEvent e)
        {
            if (!e.Handled)
            {
                Log.Verbose(string.Format("CommandRecorder.OnCommandRecorderState(e: {0})", e));
                Events.Raise(new CommandRecorderStateEvent()
                {
                    Handled = true,
                    State = state,
                });
            }
        }

        /// <summary>
        /// True when the file is missing or holds no text.
        /// </summary>
        public bool IsNewRecording()
        {
            bool isNewRecording = true;
            if (File.Exists(Filename))
            {
                string text = File.ReadAllText(Filename);
                isNewRecording = string.IsNullOrEmpty(text);
            }
            return isNewRecording;
        }

        protected virtual CommandRecorderState GetState()
        {
            return state;
        }

        /// <summary>
        /// On Record, a missing file is created through Reset, which can run here because state is
        /// already Record. If the file still does not exist afterwards, recording falls back to
        /// Disabled. The event is raised on every set, whether the value changed or not.
        /// </summary>
        protected virtual void SetState(CommandRecorderState value)
        {
            Log.Debug(string.Format("CommandRecorder.SetState(value: {0})", value));
            state = value;

            if (state == CommandRecorderState.Record)
            {
                Log.Debug(string.Format("CommandRecorder.SetState({0}) Filename={1}", state, Filename));
                if (!File.Exists(Filename))
                {
                    Reset();
                }

                if (!File.Exists(Filename))
                {
                    Log.Error(string.Format("CommandRecorder.SetState({0}) Filename={1} can't be created, recording disabled", state, Filename));
                    state = CommandRecorderState.Disabled;
                }
            }

            Events.Raise(new CommandRecorderStateEvent()
            {
                Handled = true,
                State = state,
            });
        }

        public void Save(string name, CommandRecorderSaveEvent e = null)
        {
            Log.Debug(string.Format("CommandRecorder.Save(name: {0}, e: {1})", name, e));

            string id = null;
            if (e != null)
            {
                id = e.Id;
            }

            if (File.Exists(Filename))
            {
                string text = File.ReadAllText(Filename);

                // With no name, the text goes back to the requester in the Data of a handled event
                // with the same Id, and nothing is written.
                if (string.IsNullOrEmpty(name))
                {
                    Events.Raise(new CommandRecorderSaveEvent()
                    {
                        Handled = true,
                        Id = id,
                        Data = text,
                    });
                }
                else
                {
                    // Routing by name: a rooted path such as /tmp/run.txt is written as a file,
                    // creating its folder first. A name containing any dot, such as demo.json, is
                    // used as a settings key as is. Any other name, such as autosave, is prefixed
                    // with the Recordings settings key.
                    if (Path.IsPathRooted(name))
                    {
                        string directory = Path.GetDirectoryName(name);
                        if (!Directory.Exists(directory))
                        {
                            Directory.CreateDirectory(directory);
                        }

                        File.WriteAllText(name, text);
                    }
                    else if (Regex.IsMatch(name, @"\."))
                    {
                        // Store in settings and save
                        Settings.SetString(name, text);
                        Settings.Save();
                    }
                    else
                    {
                        // Store in settings under Recordings and save
                        Settings.SetString(SettingsKey.Recordings.ToString() + name, text);
                        Settings.Save();
                    }

                    // This answer carries the name used rather than the recorded text.
                    Events.Raise(new CommandRecorderSaveEvent()
                    {
                        Handled = true,
                        Id = id,
                        Filename = name,
                    });
                }
            }
            else
            {
                Log.Error(string.Format("CommandRecorder.Save({0}) recorder.txt not found at Filename={1}", name, Filename));
            }
        }

        /// <summary>
        /// Formatting.None keeps each serialized event on one line, so the file holds one event per
        /// line.
        /// </summary>
        public void Write(CommandEvent e)
        {
            if (State != CommandRecorderState.Record)
            {
                return;
            }

            Log.Debug(string.Format("CommandRecorder.Write(e: {0})", e));
            string json = JsonConvert.SerializeObject(e, Formatting.None, serializerSettings);
            Write(json);
        }

        public void Write(string json)
        {
            if (State != CommandRecorderState.Record)
            {
                return;
            }

            Log.Debug(string.Format("CommandRecorder.Write(json: {0})", json));
            // Each write goes straight to the file as one newline-terminated line.
            File.AppendAllText(Filename, string.Format("{0}\n", json));
        }

        /// <summary>
        /// Only while recording: saves the current file under autosave, which Save stores under the
        /// Recordings settings key. It then creates the folder if needed and truncates the file to
        /// empty.
        /// </summary>
        public void Reset()
        {
            Log.Debug(string.Format("CommandRecorder.Reset()"));

            if (State != CommandRecorderState.Record)
            {
                Log.Debug(string.Format("CommandRecorder.Reset() called but recording is false, no record written"));
                return;
            }

            if (File.Exists(Filename))
            {
                Save("autosave", null);
            }

            string directory = Path.GetDirectoryName(Filename);
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.WriteAllText(Filename, string.Empty);
        }

        /// <summary>
        /// TypeNameHandling.Objects writes each object's type name into the JSON, so the concrete
        /// CommandEvent subclass is recorded. The simple assembly style and the TypeNameHandler
        /// binder control how those names are written and resolved.
        /// </summary>
        protected virtual JsonSerializerSettings GetSerializerSettings()
        {
            return new JsonSerializerSettings()
            {
                TypeNameHandling = TypeNameHandling.Objects,
                TypeNameAssemblyFormat = FormatterAssemblyStyle.Simple,
                Binder = new TypeNameHandler(),
            };
        }
    }
}
