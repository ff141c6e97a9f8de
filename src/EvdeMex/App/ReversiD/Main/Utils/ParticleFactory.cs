/*
 * Builds particle effects by loading prefabs from the Particles/PowerUpAndEvolution resource
 * folder and instantiating them on a given camera layer. Public methods pick a prefab name from a
 * game value such as tribe, item type, rarity or power-up degree. They pass that name to the two
 * private CreateParticleByName overloads, which do all the loading. Composite effects create an
 * empty container GameObject and parent a front-layer and a back-layer particle under it, so the
 * caller can move or destroy both together. A null name anywhere on this path produces no
 * particle.
 */
using EvdeMex.App.ReversiD.Common.Essentials;
using System;
using UnityEngine;

namespace EvdeMex.App.ReversiD.Main.Utils
{
	public static class ParticleFactory
	{
		/// <summary>
		/// Member names become prefab names through ToString(), so renaming a member changes which
		/// prefab is loaded; the same holds for Get below.
		/// </summary>
		private enum Title
		{
			Title_2C,
			Title_3C,
			Title_4C
		}

		private enum Get
		{
			Get_C,
			Get_B,
			Get_A,
			Get_S
		}

		public static GameObject CreateTribeTest(int cameraLayer)
		{
			// The null third argument selects the overload without a position, since null can't
			// convert to Vector3, so the effect spawns wherever the prefab itself is placed.
			return ParticleFactory.CreateParticleByName(ParticleFactory.Get.Get_A.ToString(), cameraLayer, null);
		}

		public static GameObject CreatePowerUpBeforeBack(int cameraLayer)
		{
			return ParticleFactory.CreateParticleByName("PowerUp_BackEffect", cameraLayer, null);
		}

		public static GameObject CreatePowerUpMaterialParticle(Tribe tribe, Vector3 position, int cameraLayer)
		{
			// Tribes other than GOD, DEMON and DRAGON leave name null, so no effect is created and
			// null is returned.
			string name = null;
			switch (tribe)
			{
			case Tribe.GOD:
				name = "PowerUp_PeiceEffect_God";
				break;
			case Tribe.DEMON:
				name = "PowerUp_PeiceEffect_Evil";
				break;
			case Tribe.DRAGON:
				name = "PowerUp_PeiceEffect_Dragon";
				break;
			}
			return ParticleFactory.CreateParticleByName(name, cameraLayer, position, null);
		}

		public static GameObject CreatePowerUpLevelUp(PowerUpDegree degree, int frontCameraLayer, int backCameraLayer)
		{
			// Front and back effects become children of this container; for FAILURE both names are
			// null, so the container comes back empty.
			GameObject gameObject = new GameObject("PowerUpLevelUpEffects_" + degree.ToString());
			ParticleFactory.CreatePowerUpLevelUpFront(gameObject, degree, frontCameraLayer);
			ParticleFactory.CreatePowerUpLevelUpBack(gameObject, degree, backCameraLayer);
			return gameObject;
		}

		public static GameObject CreateEvolutionBefore(int cameraLayer)
		{
			return ParticleFactory.CreateParticleByName("Evolution_FrontEffect", cameraLayer, null);
		}

		public static GameObject CreateEvolutionItem(EvolutionItemType type, Vector3 position, int cameraLayer)
		{
			string name = null;
			switch (type)
			{
			case EvolutionItemType.JEWEL:
				name = "Evolution_ItemEffectBlue";
				break;
			case EvolutionItemType.MATERIAL:
				name = "Evolution_ItemEffectGreen";
				break;
			case EvolutionItemType.CARD:
				name = "Evolution_ItemEffectRed";
				break;
			case EvolutionItemType.METAL:
				name = "Evolution_ItemEffectYellow";
				break;
			// Any other item type falls back to the white effect, so this method never passes a
			// null name.
			default:
				name = "Evolution_ItemEffectWhite";
				break;
			}
			return ParticleFactory.CreateParticleByName(name, cameraLayer, position, null);
		}

		public static GameObject CreateEvolutionResult(int frontCameraLayer, int backCameraLayer)
		{
			GameObject gameObject = new GameObject("EvolutionResultEffects");
			ParticleFactory.CreateParticleByName(ParticleFactory.Title.Title_4C.ToString(), frontCameraLayer, gameObject);
			// A back layer of 0 skips the back effect, leaving only the front one in the
			// container.
			if (backCameraLayer != 0)
			{
				ParticleFactory.CreateParticleByName(ParticleFactory.Get.Get_S.ToString(), backCameraLayer, gameObject);
			}
			return gameObject;
		}

		public static GameObject CreateCardRarity(RarityType type, int frontCameraLayer, int backCameraLayer)
		{
			GameObject gameObject = new GameObject("CardRarityEffect_" + type.ToString());
			// Each rarity and its plus form share one pair of effects; the C ranks get only a back
			// effect, and any value not listed leaves the container empty.
			switch (type)
			{
			case RarityType.C:
			case RarityType.C_plus:
				ParticleFactory.CreateParticleByName(ParticleFactory.Get.Get_C.ToString(), backCameraLayer, gameObject);
				break;
			case RarityType.B:
			case RarityType.B_plus:
				ParticleFactory.CreateParticleByName(ParticleFactory.Title.Title_2C.ToString(), frontCameraLayer, gameObject);
				ParticleFactory.CreateParticleByName(ParticleFactory.Get.Get_B.ToString(), backCameraLayer, gameObject);
				break;
			case RarityType.A:
			case RarityType.A_plus:
				ParticleFactory.CreateParticleByName(ParticleFactory.Title.Title_3C.ToString(), frontCameraLayer, gameObject);
				ParticleFactory.CreateParticleByName(ParticleFactory.Get.Get_A.ToString(), backCameraLayer, gameObject);
				break;
			case RarityType.S:
			case RarityType.S_plus:
				ParticleFactory.CreateParticleByName(ParticleFactory.Title.Title_4C.ToString(), frontCameraLayer, gameObject);
				ParticleFactory.CreateParticleByName(ParticleFactory.Get.Get_S.ToString(), backCameraLayer, gameObject);
				break;
			}
			return gameObject;
		}

		public static GameObject CreateClassUp(int cameraLayer)
		{
			return ParticleFactory.CreateParticleByName("ClassUp_BackEffect", cameraLayer, null);
		}

		public static GameObject CreateSparksParticle(int cameraLayer)
		{
			return ParticleFactory.CreateParticleByName("BatttleTopView_BackGroundSparks", cameraLayer, null);
		}

		public static GameObject CreateGachaBingoParticle(int cameraLayer)
		{
			return ParticleFactory.CreateParticleByName("BINGO_BG_Stars", cameraLayer, null);
		}

		/// <summary>
		/// Unlike the overload that takes a position, this one instantiates with the prefab's own
		/// stored transform.
		/// </summary>
		private static GameObject CreateParticleByName(string name, int layer, GameObject container_go = null)
		{
			if (name == null)
			{
				return null;
			}
			// The name must match a prefab in this folder: Resources.Load returns null for a
			// missing asset, and the next line dereferences the result.
			GameObject gameObject = Resources.Load<GameObject>("Particles/PowerUpAndEvolution/" + name);
			// The layer is applied to the loaded asset before Instantiate, so whatever SetLayer
			// changes is already in place on the copy.
			UnityUtils.SetLayer(gameObject.transform, layer);
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject);
			if (container_go != null)
			{
				// Setting transform.parent keeps the child's world position rather than its local
				// one.
				gameObject2.transform.parent = container_go.transform;
			}
			return gameObject2;
		}

		/// <summary>
		/// A null name returns null without loading anything, so an unmapped name gives no
		/// effect.
		/// </summary>
		private static GameObject CreateParticleByName(string name, int layer, Vector3 position, GameObject container_go = null)
		{
			if (name == null)
			{
				return null;
			}
			GameObject gameObject = Resources.Load<GameObject>("Particles/PowerUpAndEvolution/" + name);
			UnityUtils.SetLayer(gameObject.transform, layer);
			// Spawns at the given world position with no rotation.
			GameObject gameObject2 = UnityEngine.Object.Instantiate<GameObject>(gameObject, position, Quaternion.identity);
			if (container_go != null)
			{
				gameObject2.transform.parent = container_go.transform;
			}
			return gameObject2;
		}

		private static GameObject CreatePowerUpLevelUpFront(GameObject container_go, PowerUpDegree degree, int cameraLayer)
		{
			string name = null;
			// SUCCESS and EXCELLENT share Title_3C in front; only the back effect tells them
			// apart, since CreatePowerUpLevelUpBack gives them Get_B and Get_A.
			switch (degree)
			{
			case PowerUpDegree.NORMAL:
				name = ParticleFactory.Title.Title_2C.ToString();
				break;
			case PowerUpDegree.SUCCESS:
				name = ParticleFactory.Title.Title_3C.ToString();
				break;
			case PowerUpDegree.EXCELLENT:
				name = ParticleFactory.Title.Title_3C.ToString();
				break;
			case PowerUpDegree.MARVELOUS:
				name = ParticleFactory.Title.Title_4C.ToString();
				break;
			case PowerUpDegree.FAILURE:
				name = null;
				break;
			}
			return ParticleFactory.CreateParticleByName(name, cameraLayer, container_go);
		}

		private static GameObject CreatePowerUpLevelUpBack(GameObject container_go, PowerUpDegree degree, int cameraLayer)
		{
			string name = null;
			// Degrees not listed leave name null, as FAILURE does, so no back effect is added.
			switch (degree)
			{
			case PowerUpDegree.NORMAL:
				name = ParticleFactory.Get.Get_C.ToString();
				break;
			case PowerUpDegree.SUCCESS:
				name = ParticleFactory.Get.Get_B.ToString();
				break;
			case PowerUpDegree.EXCELLENT:
				name = ParticleFactory.Get.Get_A.ToString();
				break;
			case PowerUpDegree.MARVELOUS:
				name = ParticleFactory.Get.Get_S.ToString();
				break;
			case PowerUpDegree.FAILURE:
				name = null;
				break;
			}
			return ParticleFactory.CreateParticleByName(name, cameraLayer, container_go);
		}
	}
}
