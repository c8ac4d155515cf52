/*
 * Builds each effect component on a fresh GameObject, runs frames, and checks destruction,
 * activity, rotation, render queues and the camera's depth texture.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class EffectsTests : GameTest
	{
		[Fact]
		public void TimedDestroy_RemovesItsObjectOnceTheTimerHasRun()
		{
			TimedDestroy timed = Make<TimedDestroy>();
			timed.m_DestroyTimer = 1f;
			Run(0.9f);
			// Compared with == rather than Assert.Null because Unity's overloaded == makes a
			// destroyed object equal to null.
			Assert.True(timed.gameObject != null);
			Run(0.3f);
			Assert.True(timed.gameObject == null);
		}

		[Fact]
		public void AutoDestructFX_EndsWithItsLongestParticleSystem_HidingOrDestroying()
		{
			AutoDestructFX hidden = Make<AutoDestructFX>();
			ParticleSystem shortFx = hidden.gameObject.AddComponent<ParticleSystem>();
			shortFx.m_Duration = 0.2f; shortFx.m_StartLifetime = 0.1f;
			ParticleSystem longFx = new GameObject("Long").AddComponent<ParticleSystem>();
			longFx.transform.SetParent(hidden.transform);
			longFx.m_Duration = 1f; longFx.m_StartLifetime = 0.5f;
			int called = 0;
			hidden.m_OnDestruction = () => called++;

			// The test expects the end between 1 s and 1.7 s, which matches the long system's 1 s
			// duration plus 0.5 s lifetime, not the short one's 0.3 s.
			Run(1f);
			Assert.True(hidden.gameObject.activeSelf);
			Run(0.7f);
			Assert.False(hidden.gameObject.activeSelf);
			Assert.Equal(1, called);

			AutoDestructFX destroyed = Make<AutoDestructFX>();
			// With m_DestroyObject set, the object is destroyed instead of hidden.
			destroyed.m_DestroyObject = true;
			destroyed.gameObject.AddComponent<ParticleSystem>().m_Duration = 0.3f;
			Run(2f);
			Assert.True(destroyed == null);
		}

		[Fact]
		public void TurnOnItself_Turns120DegreesASecondAroundUp()
		{
			TurnOnItself turn = Make<TurnOnItself>();
			Run(0.5f);
			// 120° per second over 0.5 s gives 60°, checked to one decimal place.
			Assert.Equal(60f, turn.transform.eulerAngles.y, 1);
			Assert.Equal(0f, turn.transform.eulerAngles.x, 2);
		}

		[Fact]
		public void RandomRotation_TurnsOnlyTheChosenAxesWithinTheRange_EachTimeItIsEnabled()
		{
			// A fixed seed makes the draw repeatable, so the assertion that the angle is nonzero
			// is deterministic.
			Random.InitState(7);
			GameObject go = new GameObject("Rock");
			// Kept inactive so the range and axis are set before the component is enabled, because
			// the rotation is applied on enable.
			go.SetActive(false);
			RandomRotation random = go.AddComponent<RandomRotation>();
			random.m_RotationRange = 30f;
			random.m_RandomRotY = true;
			go.SetActive(true);
			// DeltaAngle maps the 0–360 euler value back to −180…180, so that, for example, 340
			// reads as −20 and falls within ±30.
			float first = Mathf.DeltaAngle(0f, go.transform.localEulerAngles.y);
			Assert.InRange(first, -30f, 30f);
			Assert.NotEqual(0f, first);
			Assert.Equal(0f, go.transform.localEulerAngles.x, 3);
			Assert.Equal(0f, go.transform.localEulerAngles.z, 3);
			// Disabling and enabling again must draw a new angle.
			go.SetActive(false);
			go.SetActive(true);
			Assert.NotEqual(first, Mathf.DeltaAngle(0f, go.transform.localEulerAngles.y));
		}

		[Fact]
		public void RenderQueueModifier_SetsEachListsQueueOnItsRenderers()
		{
			GameObject go = new GameObject("Water");
			// Kept inactive until the lists are filled, so they are applied when the component is
			// enabled.
			go.SetActive(false);
			MeshRenderer a = go.AddComponent<MeshRenderer>();
			MeshRenderer b = new GameObject("Foam").AddComponent<MeshRenderer>();
			RenderQueueModifier modifier = go.AddComponent<RenderQueueModifier>();
			modifier.m_RenderersLists = new[]
			{
				new RenderQueueModifier.RenderersList { m_Value = 3001, m_Renderers = new Renderer[] { a } },
				new RenderQueueModifier.RenderersList { m_Value = 3100, m_Renderers = new Renderer[] { b } },
			};
			go.SetActive(true);
			Assert.Equal(3001, a.material.renderQueue);
			Assert.Equal(3100, b.material.renderQueue);
		}

		[Fact]
		public void CameraDepth_GivesTheCameraAQuarterScreenDepthTextureOnce()
		{
			Camera cam = Make<Camera>();
			cam.gameObject.AddComponent<CameraDepth>();
			// One frame applies the settings; the width is a quarter of the screen, for example
			// 1920 / 4 = 480.
			Engine.Step(Frame);
			Assert.Equal(DepthTextureMode.Depth, cam.depthTextureMode);
			Assert.Equal(Screen.width / 4, cam.targetTexture.width);
			Assert.Equal(RenderTextureFormat.Depth, cam.targetTexture.format);

			RenderTexture first = cam.targetTexture;
			// A second CameraDepth on the same camera must keep the existing texture.
			cam.gameObject.AddComponent<CameraDepth>();
			Engine.Step(Frame);
			Assert.Same(first, cam.targetTexture);
		}
	}
}
