/*
 * Scrolls this object's shared material texture with device tilt to make a parallax effect. Start
 * saves the original offset and calibrates to the starting tilt. LateUpdate maps each reading into
 * that frame, smooths and scales it, then writes the wrapped offset. OnDisable restores the saved
 * offset.
 */
using Core.Objects.Classes;
using UnityEngine;

namespace Core.Arch
{
	public class StaticScenarioParallax : MonoBehaviour
	{
		public float SpeedY;
		public float SpeedX;
		private Vector2 savedOffset;
		private Vector3 wantedDeadZone = Vector3.zero;
		private float xAccel = 0f;
		private float yAccel = 0f;
		private const float smoothSpeed = 1f;
		private Matrix4x4 calibrationMatrix;

		public Material material { get; set; }

		private void Start()
		{
			savedOffset = GetComponent<Renderer>().sharedMaterial.GetTextureOffset("_MainTex");
			this.calibrateAccelerometer();
			material = GetComponent<Renderer>().sharedMaterial;
		}

		private void LateUpdate()
		{
			Vector3 accelerator = this.getAccelerometer(Input.acceleration);
			accelerator.Normalize();
			// With smoothSpeed 1 at 60 fps, each frame moves about 1.7% of the way toward the new
			// reading.
			this.xAccel = Mathf.Lerp(this.xAccel, accelerator.x, smoothSpeed * Time.deltaTime);
			this.yAccel = Mathf.Lerp(this.yAccel, accelerator.y, smoothSpeed * Time.deltaTime);
			// Repeat wraps the value into [0,1): xAccel 0.3 with SpeedX 5 gives 1.5, which is
			// written as 0.5.
			float x = Mathf.Repeat(this.xAccel * this.SpeedX, 1f);
			float y = Mathf.Repeat(this.yAccel * this.SpeedY, 1f);
			Vector2 vector = new Vector2(x, y);
			if (this.material != null)
			{
				this.material.SetTextureOffset("_MainTex", vector);
			}
		}

		private void OnDisable()
		{
			if (this.material != null)
			{
				this.material.SetTextureOffset("_MainTex", savedOffset);
			}
		}

		private void calibrateAccelerometer()
		{
			wantedDeadZone = Input.acceleration;
			// The inverse of this rotation maps the tilt at calibration back to straight down
			// (0,0,-1), so holding that pose gives x and y near zero.
			Quaternion rotation = Quaternion.FromToRotation(new Vector3(0f, 0f, -1f), wantedDeadZone);
			Matrix4x4 matrix = Matrix4x4.TRS(Vector3.zero, rotation, new Vector3(1f, 1f, 1f));
			this.calibrationMatrix = matrix.inverse;
		}

		private Vector3 getAccelerometer(Vector3 accelerator)
		{
			return this.calibrationMatrix.MultiplyVector(accelerator);
		}

		public void SetSpeeds(Background background)
		{
			SpeedX = background.XSpeed;
			SpeedY = background.YSpeed;
		}
	}
}
