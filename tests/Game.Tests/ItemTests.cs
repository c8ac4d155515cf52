/*
 * Builds GameItem, FaceCamera, Fashion and FashionChangeColor on hand-made hierarchies and checks
 * parenting, layers, placement, facing and colouring.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ItemTests : GameTest
	{
		[Fact]
		public void GameItem_AddInIcon_MovesTheItemUnderTheIconOnTheUILayer()
		{
			GameItem item = Make<GameItem>("Hat");
			new GameObject("Brim").transform.SetParent(item.transform);
			item.m_ItemIconInfo = new ItemIconInfo { m_Offset = new Vector3(0f, 1f, 0f), m_Rotation = new Vector3(0f, 90f, 0f), m_Scale = Vector3.one * 2f };
			Transform icon = new GameObject("Icon").transform;
			icon.position = new Vector3(5f, 0f, 0f);

			// Expected result: the item is parented to the icon, it and its child move to the UI
			// layer, its world position is the icon's (5,0,0) plus the (0,1,0) offset, giving
			// (5,1,0), and it takes the local rotation and scale.
			item.AddInIcon(icon);

			int ui = LayerMask.NameToLayer("UI");
			Assert.Same(icon, item.transform.parent);
			Assert.Equal(ui, item.gameObject.layer);
			Assert.Equal(ui, item.transform.GetChild(0).gameObject.layer);
			Assert.Equal(new Vector3(5f, 1f, 0f), item.transform.position);
			Assert.Equal(90f, item.transform.localEulerAngles.y, 2);
			Assert.Equal(Vector3.one * 2f, item.transform.localScale);
		}

		[Fact]
		public void FaceCamera_TurnsItsObjectsOrItselfToTheCamera_InEachCopy()
		{
			Camera cam = Make<Camera>();
			cam.transform.rotation = Quaternion.Euler(20f, 180f, 0f);
			FaceCamera face = Make<FaceCamera>("Board");
			face.m_GameObjects = new GameObject[0];
			// With no camera and no listed objects, the rotation stays at identity.
			face.LookAtCamera();
			Assert.True(face.transform.rotation == Quaternion.identity);

			face.m_Camera = cam;
			// The rotation is copied exactly from the camera.
			face.LookAtCamera();
			Assert.True(face.transform.rotation == cam.transform.rotation);

			face.transform.rotation = Quaternion.identity;
			GameObject label = new GameObject("Label");
			label.transform.SetParent(face.transform);
			face.m_GameObjects = new[] { label };
			// Instantiate remaps references inside the cloned hierarchy, so the copy turns its own
			// child while the original label stays unrotated.
			FaceCamera copy = Object.Instantiate(face);
			copy.LookAtCamera();
			Assert.True(copy.transform.GetChild(0).rotation == cam.transform.rotation);
			Assert.True(copy.transform.rotation == Quaternion.identity);
			Assert.True(label.transform.rotation == Quaternion.identity);
		}

		[Fact]
		public void Fashion_AddInBone_PlacesTheItemForItsPetAndFindsParts()
		{
			Fashion hat = Make<Fashion>("Hat");
			Animator anim = hat.gameObject.AddComponent<Animator>();
			hat.m_PosInfos.Add(new Fashion.PosInfo { m_PetID = "Dolphin", m_Position = new Vector3(0f, 0.5f, 0f), m_Scale = Vector3.one * 3f, m_AnimatorBlend = 0.7f });
			Transform head = new GameObject("Head").transform;
			new GameObject("Jaw").transform.SetParent(head);

			// The PosInfo whose m_PetID matches "Dolphin" sets the local position, the scale and
			// the animator's "Blend" float.
			hat.AddInBone(head, "Dolphin");
			Assert.Same(head, hat.transform.parent);
			Assert.Equal(new Vector3(0f, 0.5f, 0f), hat.transform.localPosition);
			Assert.Equal(Vector3.one * 3f, hat.transform.localScale);
			Assert.Equal(0.7f, anim.GetFloat("Blend"));

			// With no entry for "Orca", the item gets a zero position and unit scale.
			hat.AddInBone(head, "Orca");
			Assert.Equal(Vector3.zero, hat.transform.localPosition);
			Assert.Equal(Vector3.one, hat.transform.localScale);

			Assert.Equal("Jaw", hat.GetPartByName(head, "Jaw").name);
			// A part name that is not under the bone gives null.
			Assert.Null(hat.GetPartByName(head, "Tail"));
		}

		[Fact]
		public void FashionChangeColor_GivesEachNewItemTheNextColor_AndWrapsAround()
		{
			// Static, so it is shared by every FashionChangeColor; after it is set to −1, the test
			// expects red, green, red.
			FashionChangeColor.m_CurrentColor = -1;
			Color[] colors = { Color.red, Color.green };
			Material[] painted = new Material[3];
			for (int i = 0; i < 3; i++)
			{
				GameObject go = new GameObject("Scarf");
				// Kept inactive so the material and colours are set before the component is
				// enabled.
				go.SetActive(false);
				FashionChangeColor change = go.AddComponent<FashionChangeColor>();
				painted[i] = new Material(Shader.Find("Standard"));
				change.m_Material = new[] { painted[i] };
				change.m_Colors = colors;
				go.SetActive(true);
			}
			Assert.Equal(Color.red, painted[0].GetColor("_MainColor"));
			Assert.Equal(Color.green, painted[1].GetColor("_MainColor"));
			// The third item wraps around to the first colour.
			Assert.Equal(Color.red, painted[2].GetColor("_MainColor"));
		}
	}
}
