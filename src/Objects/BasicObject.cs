/*
 * A short-lived moving point with a life counter. Each Update spends one unit of life and moves
 * the point while it is still alive, until its vertical speed dies away.
 */
using System;

namespace Melrivik.Objects
{
	public class BasicObject
	{
		#region Properties

		public int Life { get; set; }
		public float PosX { get; set; }
		public float PosY { get; set; }
		public float PosZ { get; set; }
		public float SpeedX { get; set; }
		public float SpeedY { get; set; }
		public float SpeedZ { get; set; }

		#endregion Properties

		#region Constructors

		/// <summary>
		/// The two-dimensional form sets Z position and speed to 0.
		/// </summary>
		public BasicObject(float posX, float posY, float speedX, float speedY, int life)
		{
			Initialise(posX, posY, 0, speedX, speedY, 0, life);
		}

		public BasicObject(float posX, float posY, float posZ, float speedX, float speedY, float speedZ, int life)
		{
			Initialise(posX, posY, posZ, speedX, speedY, speedZ, life);
		}

		#endregion Constructors

		#region Public Methods

		/// <summary>
		/// Life drops before the check, so an object made with life 1 never moves. Only SpeedY
		/// decays, by 1% per frame. Starting from 1.0 it falls below 0.05 after about 299 frames,
		/// and then the object is killed early. An object with SpeedY 0 dies on its first moving
		/// frame.
		/// </summary>
		public void Update()
		{
			// Reduce life
			Life--;

			// Is it still alive?
			if (Life > 0)
			{
				// Move
				PosX += SpeedX;
				PosY += SpeedY;
				PosZ += SpeedZ;

				// Reduce speed
				SpeedY *= 0.99f;

				// Very slow?
				if (Math.Abs(SpeedY) < 0.05f)
				{
					// Mark as dead
					Life = 0;
				}
			}
		}

		#endregion Public Methods

		#region Private Methods

		private void Initialise(float posX, float posY, float posZ, float speedX, float speedY, float speedZ, int life)
		{
			PosX = posX;
			PosY = posY;
			PosZ = posZ;
			SpeedX = speedX;
			SpeedY = speedY;
			SpeedZ = speedZ;
			Life = life;
		}

		#endregion Private Methods
	}
}
