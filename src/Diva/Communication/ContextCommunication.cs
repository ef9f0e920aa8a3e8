/*
 * Moves feature data between the host and a Python script over TCP. The host opens a listener on a
 * background thread and then launches the script through the shell with the server address, port,
 * classifier path and strength as arguments; the script connects back. ContextCommunication builds
 * the command line and holds one training and one inference communication object at a time.
 * Training sends a header and then each feature name with its raw bytes once. Inference sends a
 * header on the first packet; then, for each packet handed in, it sends the features, reads one
 * result block into the caller's list and fires the callback.
 */
namespace Diva.Communication
{
    using Diva.Events;
    using Diva.Volume;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
	using System.IO;
    using System.Net;
    using System.Net.Sockets;
	using UnityEngine;
	using Debug = UnityEngine.Debug;

	/// <summary>
	/// Host name or IP and port, used both by the listener threads and on the script's command
	/// line.
	/// </summary>
	public struct Connection
    {
		public string _server;
		public int    _port;
		public Connection(string server , int port)
        {
			_server = server;
			_port = port;
        }
	}
	internal class ContextCommunication
	{
		// Global
		public string _training_existing_classifier_path  { get; set; }
		public string _training_new_classifier_path { get; set; }
		public string _inference_classifier_path { get; set; }
		/// <summary>
		/// Passed to the script as --classification-strength; the constructor sets it to 5.
		/// </summary>
		public int    _training_classification_strength { get; set; }
		private Process _process;
		private TrainingCommunication _training_communication;
		private InferCommunication _infer_communication;
		private TcpClient _tcp_client;
		private NetworkStream _network_stream;
		private TcpListener _tcp_listener;
		private string _python_directory;

		/// <summary>
		/// Script paths under Unity's streaming assets folder. The inference script is launched
		/// only on the first packet of a run.
		/// </summary>
		private string _training_filename = Application.streamingAssetsPath + "/Python/src/diva-training.py";
		private string _inference_filename = Application.streamingAssetsPath + "/Python/src/diva-inference.py";
		public ContextCommunication()
        {
			_training_classification_strength = 5;
        }

		/// <summary>
		/// The listener thread is started before the script is launched, because the script is the
		/// side that connects. Only an exactly empty existing path selects the new classifier path;
		/// null takes the else branch and StripQuotes later turns it into an empty argument.
		/// </summary>
		public void SendFeaturesForTraining(Connection server_info , bool[] feature_name_list,List<byte[]> feature_list)
        {
			StartTrainingCommunication(server_info,feature_name_list,feature_list);
			string classifier_path;
			if (_training_existing_classifier_path == "")
				classifier_path = _training_new_classifier_path;
            else
            {
				classifier_path = _training_existing_classifier_path;
			}
			ExecutePythonScript(_training_filename, classifier_path, server_info);
		}

		/// <summary>
		/// Only the first packet creates a new InferCommunication and launches the inference
		/// script; later packets go to the running thread. received_data_list is the list object
		/// the thread clears and refills with each result, so the caller reads the result from it
		/// once host_callback fires.
		/// </summary>
		public void SendFeaturePacketsForInference(Connection server_info ,VolumeData volume_data, List<KeyValuePair<FeatureType, byte[]>> packet, ref List<byte[]> received_data_list , uint number_of_packets, bool first_packet , VolumeDataEventHandler host_callback)
        {
			if (first_packet)
			{
				StartInferCommunication(server_info,volume_data,packet, ref received_data_list, number_of_packets, first_packet, host_callback);
				ExecutePythonScript(_inference_filename, _inference_classifier_path, server_info);
			}
			else
				SendNewPacketInferCommunication(packet, ref received_data_list, host_callback);
		}

		/// <summary>
		/// WAITING means the thread has finished a packet and waits for the next one, which is also
		/// the state after the last packet. IN_PROGRESS means a packet was handed over and its
		/// result is not stored yet. IDLE means no inference was started.
		/// </summary>
		public CommunicationStatus ClassificationCommunicationStatus()
        {
			if(_infer_communication != null)
            {
				if(_infer_communication.WaitingForData())
                {
					return CommunicationStatus.WAITING;
				}
                else
                {
					return CommunicationStatus.IN_PROGRESS;
				}
            }
            else
            {
				return CommunicationStatus.IDLE;
			}
		}

		public void ExecutePythonScript(string file_path,string classifier_path, Connection server_info, bool close_cmd = false)
        {
            if (file_path == "")
            {
                Debug.Log("No Python script selected");
                return;
            };

            // The literal name localhost is replaced by the loopback address before it goes to the
            // script; other values pass unchanged.
            string server = (server_info._server == "localhost") ? "127.0.0.1" : server_info._server;

            string arguments = "\"" + StripQuotes(file_path) + "\"" + " --server-name " + "\"" + StripQuotes(server) + "\"" +
                            " --server-port " + server_info._port + " --classifier " +
                            "\"" + StripQuotes(classifier_path) + "\"" + " --classification-strength " + _training_classification_strength;
            // /K keeps the cmd window open after python exits. close_cmd appends & exit so the
            // window closes instead. Both apply only when cmd.exe is used.
            string command_line = "/K python " + arguments;
            Debug.Log(command_line);

            if (close_cmd)
                command_line += " & exit";

            _process = new Process();
            _process.StartInfo.UseShellExecute = true;
            // Where there is no cmd.exe, the interpreter itself is started with the same arguments.
            bool cmd = OperatingSystem.IsWindows();
            _process.StartInfo.FileName = cmd ? "cmd.exe" : "python3";
            _process.StartInfo.CreateNoWindow = false;
            _process.StartInfo.Arguments = cmd ? command_line : arguments;
            _process.Start();

            // Close releases the Process object's resources without waiting for the script or
            // ending it, so the script keeps running after this returns.
            _process.Close();
        }

		/// <summary>
		/// A null value becomes an empty string.
		/// </summary>
		private static string StripQuotes(string value)
        {
			return value == null ? "" : value.Replace("\"", "");
        }

		/// <summary>
		/// Run creates its own listener, client and stream, so the values passed in here are
		/// overwritten.
		/// </summary>
		public void StartTrainingCommunication(Connection server_info, bool[] feature_name, List<byte[]> data_to_send)
        {
			_training_communication = null;
			_training_communication = new TrainingCommunication(_tcp_listener, _tcp_client, _network_stream, server_info, feature_name, data_to_send);
			_training_communication.Start();
		}

		/// <summary>
		/// Called only for a first packet, so Run creates a new listener, client and stream in
		/// place of the ones passed in.
		/// </summary>
		public void StartInferCommunication(Connection server_info,VolumeData volume_data, List<KeyValuePair<FeatureType, byte[]>> packet , ref List<byte[]> received_data_list, uint number_of_packets, bool first_packet , VolumeDataEventHandler host_callback)
        {
			_infer_communication = null;
			_infer_communication = new InferCommunication(_tcp_listener, _tcp_client, _network_stream, server_info, volume_data , packet, ref received_data_list, number_of_packets, first_packet , host_callback);
			_infer_communication.Start();
		}

		/// <summary>
		/// Does nothing when no inference has been started.
		/// </summary>
		public void SendNewPacketInferCommunication(List<KeyValuePair<FeatureType, byte[]>> packet, ref List<byte[]> received_data_list, VolumeDataEventHandler host_callback)
        {
            if (_infer_communication != null)
            {
                _infer_communication.ReceiveNewPacket(packet,ref received_data_list, host_callback);
            }
        }
	}

	public class InferCommunication : RunnableThread
    {
		private Connection _server_info;
		private List<string> _feature_list;
		private List<byte[]> _data_list;
		public List<byte[]> _received_data_list;
		private VolumeData _volume_data;

		private uint _number_of_packets; // Number of Packets for this file
		private bool _first_packet; // First Packet is different in the Communication

		// Global 
		const int DEFAULT_BUFFER_SIZE = 8 * 8; // Default buffer
		private TcpListener _tcp_listener;
		private TcpClient   _tcp_client;
		private NetworkStream _network_stream;

		// Local
		private int         _current_packet;     // Packet we are receiving
		/// <summary>
		/// Handshake flag between the host and the thread. ReceiveNewPacket sets it to true, and
		/// Run sets it to false after storing a result. Run sends only while the flag is true.
		/// </summary>
		private bool        _new_packet_received; // New Packet Received?
		private VolumeDataEventHandler _host_callback;

		/// <summary>
		/// Feature names come from the FeatureType keys and the data from the values, kept in two
		/// parallel lists at the same index. The flag starts as true so the first packet is sent
		/// without waiting.
		/// </summary>
		public InferCommunication(TcpListener tcp_listener , TcpClient tcp_client, NetworkStream network_stream, Connection server_info,VolumeData volume_data, List<KeyValuePair<FeatureType,byte[]>> packet, ref List<byte[]> received_data_list, uint number_of_packets , bool first_packet , VolumeDataEventHandler host_callback)
        {
			_current_packet = 0;
			_volume_data = volume_data;
			_server_info = server_info;
			_first_packet = first_packet;
			_number_of_packets = number_of_packets;
			_feature_list = new List<string>();
			_data_list = new List<byte[]>();
			_received_data_list = received_data_list;

			for (int i=0; i < packet.Count; i++)
            {
				_feature_list.Add(packet[i].Key.ToString());
				_data_list.Add(packet[i].Value);
            }

			_tcp_listener = tcp_listener;
			_tcp_client = tcp_client;
			_network_stream = network_stream;
			_host_callback  = host_callback;
			_new_packet_received = true;
		}

		/// <summary>
		/// The lists and callback are replaced before the flag is set, since Run starts sending as
		/// soon as it sees the flag.
		/// </summary>
		public void ReceiveNewPacket(List<KeyValuePair<FeatureType, byte[]>> packet , ref List<byte[]> received_data_list , VolumeDataEventHandler host_callback)
        {
			_received_data_list = received_data_list;
			_feature_list.Clear();
			_data_list.Clear();
			for (int i = 0; i < packet.Count; i++)
			{
				_feature_list.Add(packet[i].Key.ToString());
				_data_list.Add(packet[i].Value);
			}
			_host_callback = host_callback;
			_new_packet_received = true;
		}

		public bool WaitingForData()
        {
			return !_new_packet_received;
        }

		public bool ThreadRunning()
        {
			return _running;
        }

        protected override void Run()
        {
            try
            {
				if (_first_packet)
                {
					IPAddress local_ip;
					// The server must be localhost or an IP literal, because IPAddress.Parse does
					// not resolve host names.
					if (_server_info._server == "localhost")
						local_ip = IPAddress.Parse("127.0.0.1");
                    else
                    {
						local_ip = IPAddress.Parse(_server_info._server);
					}
					// Setup for the Connection
					_tcp_listener = new TcpListener(local_ip, _server_info._port);

					Debug.Log("Waiting for connection...");
					_tcp_listener.Start();
					_tcp_client = _tcp_listener.AcceptTcpClient();

					// Get a stream object for reading and writing 
					_network_stream = _tcp_client.GetStream();

					// First Communication
					// 1. Send to Client the Data Size to allocate needed space
					// 2. Number of packets in this File
					// 3. Number of Features we are sending
					WriteStringToBytes(_network_stream, _data_list[0].Length.ToString());
					// With 4096-byte feature blocks, 10 packets and 3 features, the header is
					// three 64-byte fields holding 4096, 10 and 3. Every feature block is taken to
					// have the length of the first.
					WriteStringToBytes(_network_stream, _number_of_packets.ToString());
					WriteStringToBytes(_network_stream, _data_list.Count.ToString());
				}

				// While no new packet has been handed over, the loop spins without sending. With
				// zero packets the loop is skipped and the connection closes right after the
				// header.
				while (_current_packet < _number_of_packets)
                {
					if (_new_packet_received)
					{
						// First we send the necessary features and receive back a resulting inference
						for (int i = 0; i < _data_list.Count; i++)
						{
							WriteStringToBytes(_network_stream, _feature_list[i]);
							_network_stream.Write(_data_list[i], 0, _data_list[i].Length); // Features Data
						}

						// As soon as we have all the data we send, we receive an inference from the ML method
						// Receive the data back
						byte[] receivedData = new byte[_data_list[0].Length];
						// The result block has the length of the first feature block, for example
						// 4096 bytes back for 4096-byte features. A short read closes the
						// connection and ends the thread without storing a result or firing the
						// callback.
						if (Read(_network_stream, ref receivedData) != 0)
						{
							_network_stream.Close();
							_tcp_client.Close();
							_tcp_listener.Stop();
							this.Stop();
							return;
						}

						// The result replaces the list contents, so the list holds only the latest
						// packet's result.
						_received_data_list.Clear();
						_received_data_list.Add(receivedData);

						_current_packet++;

						// The flag is cleared before the callback. A packet handed in from inside
						// the callback therefore sets it again and is not overwritten by this
						// line. Status also reads WAITING during the callback.
						_new_packet_received = false;
						_host_callback(_volume_data);
					}
				}
			
				// Finalize connection and close client
				if (_current_packet >= _number_of_packets)
				{
					_network_stream.Close();
					_tcp_client.Close();
					_tcp_listener.Stop();
					this.Stop();
				}
				
			}
			catch (ArgumentNullException e)
            {
				Debug.Log("ArgumentNullException: " + e);
            }
			catch (SocketException e)
			{
				Debug.Log("SocketException: " + e);
			}
		}

		/// <summary>
		/// Each string takes exactly 64 bytes: its ASCII bytes followed by zero padding. For
		/// example, "LABEL" is 5 bytes followed by 59 zeros. Text longer than 64 bytes makes the
		/// copy loop throw.
		/// </summary>
		private void WriteStringToBytes(NetworkStream network_stream, string string_to_send)
        {
			byte[] text_bytes = System.Text.Encoding.ASCII.GetBytes(string_to_send);
			byte[] bytes_to_send = new byte[DEFAULT_BUFFER_SIZE];
			for (int i = 0; i < text_bytes.Length; i++)
			{
				bytes_to_send[i] = text_bytes[i];
			}
			network_stream.Write(bytes_to_send, 0, bytes_to_send.Length);
		}

		/// <summary>
		/// NetworkStream.Read may return fewer bytes than requested, so this loops until the buffer
		/// is full. A return of 0 means the peer closed the stream. The method returns 0 for a full
		/// buffer and -1 otherwise.
		/// </summary>
		private int Read(NetworkStream network_stream, ref byte[] receive_buffer) {

			int total_received = 0;
			while (total_received != receive_buffer.Length) {
				int received = network_stream.Read(receive_buffer, total_received, receive_buffer.Length - total_received);
				if (received <= 0)
					break;
				total_received += received;
			}

			if (total_received != receive_buffer.Length) {
				Debug.LogError("Read Failure " + total_received + " / " + receive_buffer.Length);
				return -1;
			}


			return 0;
		}
	}

	public class TrainingCommunication : RunnableThread
	{
		// Global 
		private Connection _server_info;
		private List<string> _feature_list;
		private List<byte[]> _data_list;
		private byte[] _labels;
		const int DEFAULT_BUFFER_SIZE = 8 * 8; // Default buffer

		private TcpListener   _tcp_listener;
		private TcpClient     _tcp_client;
		private NetworkStream _network_stream;
		public TrainingCommunication(TcpListener tcp_listener,TcpClient tcp_client, NetworkStream network_stream,Connection server_info, bool[] feature_names, List<byte[]> data)
        {
			_server_info = server_info;
			_data_list = data;
			_feature_list = new List<string>();
			// The name list is shifted by the label: _data_list[0] is sent under LABEL, and
			// _data_list[i] under the i-th selected feature name.
			_feature_list.Add("LABEL"); // First step is always the Label
			for (int i=0;i<feature_names.Length;i++)
            {
				if (feature_names[i])
				{
					// The flag index is cast to FeatureType, so feature_names must follow the
					// enum's order. For example, flags {true, false, true} give LABEL followed by
					// the names of FeatureType values 0 and 2.
					_feature_list.Add(((FeatureType)i).ToString());
				}
			}
			_tcp_listener = tcp_listener;
			_tcp_client = tcp_client;
			_network_stream = network_stream;
		}

		public bool ThreadRunning()
        {
			return this._running;
        }
		protected override void Run()
        {
            try
            {
				// Always listens on the loopback address whatever the server name is, unlike
				// inference, which parses the given server.
				IPAddress local_ip = IPAddress.Parse("127.0.0.1");

				// Setup for Communication
				_tcp_listener = new TcpListener(local_ip, _server_info._port);

				Debug.Log("Waiting for connection...");
				_tcp_listener.Start();
				_tcp_client = _tcp_listener.AcceptTcpClient();

				// Get a stream object for reading and writing 
				_network_stream = _tcp_client.GetStream();

				// First Communication
				// 1. Send to Client the Data Size to allocate needed space
				// 2. Number of Features we are sending
				WriteStringToBytes(_network_stream, _data_list[0].Length.ToString());
				// The feature count is the data count, which includes the label block.
				WriteStringToBytes(_network_stream, _data_list.Count.ToString());

				// Transfer all the feature data
				for (int i = 0; i < _data_list.Count; i++)
				{
					WriteStringToBytes(_network_stream, _feature_list[i]);
					_network_stream.Write(_data_list[i], 0, _data_list[i].Length); // Features Data
				}

				// Finalize connection and close client
				_network_stream.Close();
				_tcp_client.Close();
				_tcp_listener.Stop();
			}
            catch (ArgumentNullException e)
            {
				Debug.Log("ArgumentNullException: " + e);
            }
            catch (SocketException e)
            {
				Debug.Log("SocketException: " + e);
			}
		}
		private void WriteStringToBytes(NetworkStream network_stream, string string_to_send)
        {
			byte[] text_bytes = System.Text.Encoding.ASCII.GetBytes(string_to_send);
			byte[] bytes_to_send = new byte[DEFAULT_BUFFER_SIZE];
			for (int i = 0; i < text_bytes.Length; i++)
			{
				bytes_to_send[i] = text_bytes[i];
			}
			network_stream.Write(bytes_to_send, 0, bytes_to_send.Length);
		}
	}
} 
