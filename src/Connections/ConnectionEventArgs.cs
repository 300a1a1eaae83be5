/*
 * Event data for connection events, fixed once built: one pairs a client with its IP address, the
 * other pairs an IP address with whether access was granted.
 */
using System;
using System.ServiceModel;
using ProjectSandGame.Units;
using JigLibX.Geometry;
using Microsoft.Xna.Framework;
using ProjectSandLibrary.PhysicsObjects;
using ProjectSandLibrary;
using JigLibX.Collision;
using Microsoft.Xna.Framework.Graphics;

namespace ProjectSandGame.Connections
{
	public class ClientEventArgs : EventArgs
	{
		public readonly Client client;
		public readonly string  ip;
		
		public ClientEventArgs(string ip, Client client)
		{
			this.ip = ip;
			this.client = client;
		}
	}
	
	public class ConfirmationEventArgs : EventArgs
	{
		/// <summary>
		/// Both fields are readonly and set only in the constructor, so every handler sees the same
		/// values.
		/// </summary>
		public readonly bool   granted;
		public readonly string ip;
		
		public ConfirmationEventArgs(string ip, bool granted)
		{
			this.ip = ip;
			this.granted = granted;
		}
	}
}
