/*
 * Water voxels come in three kinds: a source, a middle piece fed by a source, and an end piece fed
 * by a middle piece. Placing, changing or removing a water voxel queues it or its neighbours with
 * the engine, and the engine's update calls UpdateWater. UpdateWater first asks WaterNeedChange
 * whether the voxel must be removed or turned back into a source. If not, it spreads water into
 * open neighbours through PutAdjacentWater, collects the sides NeedEmptySide accepts, and lets
 * GetCurrentWater pick the voxel id and dir for that set of sides. The per-instance flag bNotDrop
 * holds back sideways spreading until a solid block has been seen below, and the trigger callbacks
 * drive the player's swimming and camera effect and tell animals they entered water.
 */
using System . Collections . Generic ;
using UnityEngine ;

namespace TelsaVel{
	public class VoxelWaterEvents : DefaultVoxelEvents{
		public enum Type{
			Source, Middle, End
		}
		/// <summary>
		/// Which of the three kinds this voxel type is. It selects the rules in NeedEmptySide,
		/// NeedWaterSide, GetCurrentWater, IsParent and PutAdjacentWater, and neighbours read it
		/// through their own VoxelWaterEvents component.
		/// </summary>
		public Type m_type;
		/// <summary>
		/// Starts true and is only ever cleared, by WaterNeedChange, when the voxel below is not
		/// empty, not water and not a plant. While it is true, NeedWaterSide refuses every sideways
		/// side, so water can only fall.
		/// </summary>
		bool bNotDrop = true;

		/// <summary>
		/// Queues the placed voxel for a water update, then spawns the optional attached object and
		/// sound. The object is stored with the chunk under this index so that OnBlockChange and
		/// OnBlockDestroy can find it and destroy it.
		/// </summary>
		public override void OnBlockPlace(VoxelInfo voxelInfo){
			Engine.EngineInstance . StartCoroutine( Engine.EngineInstance . IEAddWaterVoxelToUpdate(voxelInfo) );

			if(SpawnableItem != null){
				// The world position of the voxel plus the prefab's local offset; a voxel at
				// (4,2,7) with a local position of (0,0.5,0) spawns at (4,2.5,7).
				Vector3 adjPos = voxelInfo.chunk . VoxelIndexToPosition(voxelInfo.index) + SpawnableItem . transform . localPosition;

				AdditionalInformation a = new AdditionalInformation();
				a . spawnedObj = GameObject.Instantiate( SpawnableItem, adjPos, SpawnableItem.transform.rotation );
				// Turns the object by the rotation stored in the voxel's dir, on top of the
				// prefab's own rotation.
				a . spawnedObj . transform . localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo . GetVoxel() . dir);
				a . spawnedObj . transform . parent = null;
				a . index = voxelInfo.index;
				voxelInfo . chunk . SetSpawnedObject( a );
			}
			if(voxelInfo . bPlaySound)
				GameObject.Instantiate( Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity );
		}

		/// <summary>
		/// With changed true, this repeats OnBlockPlace step for step. With false, it treats the
		/// voxel as gone: it queues the neighbouring waters so they can react, and destroys the
		/// object stored for this index.
		/// </summary>
		public override void OnBlockChange(VoxelInfo voxelInfo, bool changed){
			if(changed){
				Engine.EngineInstance . StartCoroutine( Engine.EngineInstance . IEAddWaterVoxelToUpdate(voxelInfo) );

				if(SpawnableItem != null){
					Vector3 adjPos = voxelInfo.chunk . VoxelIndexToPosition( voxelInfo.index ) + SpawnableItem . transform . localPosition;

					AdditionalInformation a = new AdditionalInformation();
					a . spawnedObj = GameObject.Instantiate( SpawnableItem, adjPos, SpawnableItem.transform.rotation );
					a . spawnedObj . transform . localEulerAngles += Engine.GetRotatioAngle((MeshRotation)voxelInfo . GetVoxel() . dir);
					a . spawnedObj . transform . parent = null;
					a . index = voxelInfo.index;
					voxelInfo . chunk . SetSpawnedObject( a );
				}
				if(voxelInfo . bPlaySound)
					GameObject.Instantiate( Global.playerController.audioSrc_AddBlock, voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index), Quaternion.identity );
			}else{
				Engine.EngineInstance . AddAdjacentWatersToUpdate( voxelInfo.chunk, voxelInfo.index );

				GameObject SpawnedObj = voxelInfo . chunk . GetSpawnedObject( voxelInfo.index );
				if(SpawnedObj != null)
					GameObject.Destroy( SpawnedObj );
			}
		}

		/// <summary>
		/// Removal does not update this voxel itself, only the adjacent waters, so a piece that has
		/// lost its parent is cleared on its own later update by WaterNeedChange.
		/// </summary>
		public override void OnBlockDestroy(VoxelInfo voxelInfo){
			Engine.EngineInstance . AddAdjacentWatersToUpdate( voxelInfo.chunk, voxelInfo.index );

			GameObject SpawnedObj = voxelInfo . chunk . GetSpawnedObject( voxelInfo.index );
			if(SpawnedObj != null)
				GameObject.Destroy( SpawnedObj );
		}

		/// <summary>
		/// For the player, swimming is switched on in both branches and only the camera effect
		/// differs. With water directly above, the effect is on. Otherwise it is on only while the
		/// player's y is below the voxel's y: with the voxel at y 10, a player at 9.6 gets the
		/// effect and a player at 10.2 does not.
		/// </summary>
		public override void OnBlockEnter(GameObject enteringObject, VoxelInfo voxelInfo){
			if(enteringObject == Global.playerController.gameObject){
				if(IsUnderWater( voxelInfo.chunk, voxelInfo.index )){
					Global.playerController . Swim( true );
					Global.playerController . ShowCameraEffect( true );
				}else{
					Global.playerController . Swim( true );
					if(Global.playerController.transform.position.y < voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index).y){
						Global.playerController . ShowCameraEffect( true );
					}else{
						Global.playerController . ShowCameraEffect( false );
					}
				}
			}else{
				// Other objects are tried as Animal_AI first, and as Animal_Enemy_AI only when
				// that component is missing.
				Animal_AI ani = enteringObject.GetComponent< Animal_AI >();
				if(ani != null)
					ani.EnterWater();
				else{
					Animal_Enemy_AI enemy = enteringObject.GetComponent< Animal_Enemy_AI >();
					if(enemy != null)
						enemy.EnterWater();
				}
			}
		}

		/// <summary>
		/// Uses the same player rule as OnBlockEnter, rerun on every stay so the camera effect
		/// follows the player up and down. Among other objects, only Animal_Enemy_AI is told to
		/// EnterWater here.
		/// </summary>
		public override void OnBlockStay(GameObject stayingObject, VoxelInfo voxelInfo){
			if(stayingObject == Global.playerController.gameObject){
				if(IsUnderWater(voxelInfo.chunk, voxelInfo.index)){
					Global.playerController . Swim( true );
					Global.playerController . ShowCameraEffect( true );
				}else{
					Global.playerController . Swim( true );
					if(Global.playerController.transform.position.y < voxelInfo.chunk.VoxelIndexToPosition(voxelInfo.index).y){
						Global.playerController . ShowCameraEffect( true );
					}else{
						Global.playerController . ShowCameraEffect( false );
					}
				}
			}else{
				Animal_Enemy_AI enemy = stayingObject.GetComponent< Animal_Enemy_AI >();
				if(enemy != null)
					enemy.EnterWater();
			}
		}//Moving Animals

		/// <summary>
		/// Decides whether a side goes into the list that UpdateWater hands to GetCurrentWater.
		/// Down is always listed, so the list is never empty. Up is listed only when it holds
		/// water. Sideways, a plant is not listed, while water or any block whose transparency is
		/// not semiTransparent is listed.
		/// </summary>
		bool NeedEmptySide(ushort adjVoxelId, Direction direction, ushort myDir, ushort adjDir){
			if(direction == Direction.down)
				return true;

			Voxel adjVoxel = Engine.GetVoxelType (adjVoxelId);
			VoxelWaterEvents adjVWE = adjVoxel.GetComponent< VoxelWaterEvents >();

			if(direction == Direction.up){
				if(adjVWE != null)
					return true;
				else
					return false;
			}

			// A semiTransparent block that is neither water nor a plant falls through every branch
			// and is not listed.
			switch(m_type){
			case Type.Source:
				if(adjVoxel.VPlant)
					return false;
				else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
					return true;
				}
				break;
			
			// A Middle lists every water neighbour, and always lists its parent side as IsParent
			// defines it: back for dir 0, forward for 1, right for 2, left for 3. With a dir
			// outside 0 to 3, only water neighbours are listed.
			case Type.Middle:
				if(adjVWE != null)
					return true;
				
				if(myDir == 0){
					if(direction == Direction.back)
						return true;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}
				}else if(myDir == 1){
					if(direction == Direction.forward)
						return true;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}
				}else if(myDir == 2){
					if(direction == Direction.right)
						return true;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}	
				}else if(myDir == 3){
					if(direction == Direction.left)
						return true;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}
				}
				break;
			
			// An End always lists its parent side and never the side it flows toward, even when
			// that side holds water. With a dir outside 0 to 3, no sideways side is listed.
			case Type.End:
				if(myDir == 0){
					if(direction == Direction.back)
						return true;
					else if(direction == Direction.forward)
						return false;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}
				}else if(myDir == 1){
					if(direction == Direction.forward)
						return true;
					else if(direction == Direction.back)
						return false;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}
				}else if(myDir == 2){
					if(direction == Direction.right)
						return false;
					else if(direction == Direction.left)
						return true;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}	
				}else if(myDir == 3){
					if(direction == Direction.left)
						return false;
					else if(direction == Direction.right)
						return true;
					else if(adjVoxel.VPlant)
						return false;
					else if(adjVWE != null || adjVoxel.VTransparency != Transparency.semiTransparent){
						return true;
					}		
				}
				break;
			}

			return false;
		}//Side is empty?

		/// <summary>
		/// Decides whether this voxel puts new water into the neighbour on side dir. Down qualifies
		/// for every kind and up never does. A side that qualifies is filled only when it holds id
		/// 0 or a plant, so existing water and solid blocks are never overwritten.
		/// </summary>
		bool NeedWaterSide(ushort adjVoxelId, Direction dir, ushort myDir){
			if(dir == Direction.up)
				return false;
			// Sideways spreading: an End never spreads, a Source or Middle only after bNotDrop is
			// cleared, and a Middle only toward its flow side, as IsForward defines it (forward
			// for dir 0, back for 1, left for 2, right for 3).
			if(dir != Direction.down){
				if(m_type == Type.End) //Make End Only Flow Bottom
					return false;
				if(bNotDrop)
				{
					return false;
				}
				if(m_type == Type.Middle){
					if(myDir == 0 && dir != Direction.forward)
						return false;
					if(myDir == 1 && dir != Direction.back)
						return false;
					if(myDir == 2 && dir != Direction.left)
						return false;
					if(myDir == 3 && dir != Direction.right)
						return false;
				}
			}
			if(adjVoxelId==0 || Engine.GetVoxelType(adjVoxelId).VPlant)
				return true;
			return false;
		}

		/// <summary>
		/// Linear search; each of the six sides is added at most once by UpdateWater.
		/// </summary>
		bool HasCurrentDirection(List< Direction > listDirs, Direction currentDir){
			for(int i=0; i<listDirs.Count; i++){
				if(listDirs[i] == currentDir)
					return true;
			}
			return false;
		}//Has Current Direction?

		/// <summary>
		/// Maps a water kind, its listed sides and its dir to the voxel id from the engine's water
		/// arrays and the dir to store. The array index depends on how many sides are listed and
		/// which ones; dir turns the shape. A combination that no branch matches returns id 0 and
		/// dir 0.
		/// </summary>
		CustomVoxelData GetCurrentWater(Type waterType, List< Direction > emptyDirs, ushort myDir){
			CustomVoxelData cvd = new CustomVoxelData(0,0);

			switch(waterType){
			case Type.Source:
				// Down is always listed, so a count of 1 means only down, and a count of 2 means
				// down plus either up or one sideways side. For example, {down, right} gives
				// m_SourceTopWaters[1] with dir 2.
				if(emptyDirs.Count == 1){
					//point
					cvd.data = Engine.EngineInstance . m_SourceTopWaters[0];
					cvd.dir = 0;
				}else if(emptyDirs.Count == 2){
					//straight
					if(HasCurrentDirection( emptyDirs, Direction.up )){
						cvd.data = Engine.EngineInstance . m_SourceBottomWaters[0];
						cvd.dir = 0;
					}else{
						cvd.data = Engine.EngineInstance . m_SourceTopWaters[1];
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.dir = 0;
						}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.dir = 1;
						}else if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.dir = 2;
						}else if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.dir = 3;
						}
					}
				}else if(emptyDirs.Count == 3){
					//corner
					if(HasCurrentDirection( emptyDirs, Direction.up )){
						cvd.data = Engine.EngineInstance . m_SourceBottomWaters[1];
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.dir = 0;
						}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.dir = 1;
						}else if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.dir = 2;
						}else if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.dir = 3;
						}
					}else if(HasCurrentDirection( emptyDirs, Direction.back )){
						if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_SourceTopWaters[2];
							cvd.dir = 0;
						}else if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_SourceTopWaters[2];
							cvd.dir = 3;
						}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.data = Engine.EngineInstance . m_SourceTopWaters[3];
							cvd.dir = 0;
						}
					}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
						if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_SourceTopWaters[2];
							cvd.dir = 2;
						}else if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_SourceTopWaters[2];
							cvd.dir = 1;
						}
					}else if(HasCurrentDirection( emptyDirs, Direction.right ) && HasCurrentDirection( emptyDirs, Direction.left ) ){
						cvd.data = Engine.EngineInstance . m_SourceTopWaters[3];
						cvd.dir = 2;
					}
				}else if(emptyDirs.Count == 4){
					// Four sides including up means down, up and two sideways sides, mapped like
					// count 3 but from m_SourceBottomWaters. Four without up means three sideways
					// sides, and the missing one sets dir: a missing forward gives 0, a missing
					// left gives 2.
					if(HasCurrentDirection( emptyDirs, Direction.up )){
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							if(HasCurrentDirection( emptyDirs, Direction.right )){
								cvd.data = Engine.EngineInstance . m_SourceBottomWaters[2];
								cvd.dir = 0;
							}else if(HasCurrentDirection( emptyDirs, Direction.left )){
								cvd.data = Engine.EngineInstance . m_SourceBottomWaters[2];
								cvd.dir = 3;
							}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
								cvd.data = Engine.EngineInstance . m_SourceBottomWaters[3];
								cvd.dir = 0;
							}
						}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
							if(HasCurrentDirection( emptyDirs, Direction.right )){
								cvd.data = Engine.EngineInstance . m_SourceBottomWaters[2];
								cvd.dir = 2;
							}else if(HasCurrentDirection( emptyDirs, Direction.left )){
								cvd.data = Engine.EngineInstance . m_SourceBottomWaters[2];
								cvd.dir = 1;
							}
						}else if(HasCurrentDirection( emptyDirs, Direction.right ) && HasCurrentDirection( emptyDirs, Direction.left ) ){
							cvd.data = Engine.EngineInstance . m_SourceBottomWaters[3];
							cvd.dir = 2;
						}
					}else{
						cvd.data = Engine.EngineInstance . m_SourceTopWaters[4];
						if(!HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.dir = 0;
						}else if(!HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.dir = 1;
						}else if(!HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.dir = 2;
						}else if(!HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.dir = 3;
						}
					}
				}else if(emptyDirs.Count == 5){
					// Five with up leaves one sideways side out, which sets dir as above. Five
					// without up lists all four sideways sides.
					if(HasCurrentDirection( emptyDirs, Direction.up )){
						cvd.data = Engine.EngineInstance . m_SourceBottomWaters[4];
						if(!HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.dir = 0;
						}else if(!HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.dir = 1;
						}else if(!HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.dir = 2;
						}else if(!HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.dir = 3;
						}
					}else{
						cvd.data = Engine.EngineInstance . m_SourceTopWaters[5];
						cvd.dir = 0;
					}
				}
				// Six means every side is listed; the counts are exclusive, so this separate if
				// never overrides the branches above.
				if(emptyDirs.Count == 6){
					cvd.data = Engine.EngineInstance . m_SourceBottomWaters[5];
					cvd.dir = 0;
				}
				break;

			case Type.Middle:
				// A Middle or End with water above is shaped as a Source with the same sides,
				// although its m_type stays the same.
				if(HasCurrentDirection( emptyDirs, Direction.up )){
					return GetCurrentWater( Type.Source, emptyDirs, myDir );
				}else if(emptyDirs.Count == 2){
					cvd.data = Engine.EngineInstance . m_MiddleWaters[0];
					cvd.dir = myDir;
				}else if(emptyDirs.Count == 3){
					cvd.dir = myDir;
					if(myDir == 0){
						if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[1];
						}else if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[2];
						}else if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[3];
						}
					}else if(myDir == 1){
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[1];
						}else if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[2];
						}else if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[3];
						}
					}else if(myDir == 2){
						if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[1];
						}else if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[2];
						}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[3];
						}
					}else if(myDir == 3){
						if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[1];
						}else if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[2];
						}else if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.data = Engine.EngineInstance . m_MiddleWaters[3];
						}
					}
				}else if(emptyDirs.Count == 4){
					cvd.dir = myDir;
					if(myDir == 0){
						if(HasCurrentDirection( emptyDirs, Direction.left )){
							if(HasCurrentDirection( emptyDirs, Direction.right ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[4];
							else if(HasCurrentDirection( emptyDirs, Direction.forward ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[5];
						}else
							cvd.data = Engine.EngineInstance . m_MiddleWaters[6];
					}else if(myDir == 1){
						if(HasCurrentDirection( emptyDirs, Direction.right )){
							if(HasCurrentDirection( emptyDirs, Direction.left ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[4];
							else if(HasCurrentDirection( emptyDirs, Direction.back ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[5];
						}else
							cvd.data = Engine.EngineInstance . m_MiddleWaters[6];
					}else if(myDir == 2){
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							if(HasCurrentDirection( emptyDirs, Direction.forward ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[4];
							else if(HasCurrentDirection( emptyDirs, Direction.right ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[5];
						}else
							cvd.data = Engine.EngineInstance . m_MiddleWaters[6];
					}else if(myDir == 3){
						if(HasCurrentDirection( emptyDirs, Direction.forward )){
							if(HasCurrentDirection( emptyDirs, Direction.back ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[4];
							else if(HasCurrentDirection( emptyDirs, Direction.left ))
								cvd.data = Engine.EngineInstance . m_MiddleWaters[5];
						}else
							cvd.data = Engine.EngineInstance . m_MiddleWaters[6];
					}
				}else if(emptyDirs.Count == 5){
					// Five sides: down, the parent side and all three remaining sideways sides.
					cvd.data = Engine.EngineInstance . m_MiddleWaters[7];
					cvd.dir = myDir;
				}
				break;

			case Type.End:
				if(HasCurrentDirection( emptyDirs, Direction.up )){
					return GetCurrentWater( Type.Source, emptyDirs, myDir );
				}else if(emptyDirs.Count == 2){
					cvd.data = Engine.EngineInstance . m_EndWaters[0];
					cvd.dir = myDir;
				}else if(emptyDirs.Count == 3){
					cvd.dir = myDir;
					if(myDir == 0){
						if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_EndWaters[1];
						}
						if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_EndWaters[2];
						}
					}else if(myDir == 1){
						if(HasCurrentDirection( emptyDirs, Direction.right )){
							cvd.data = Engine.EngineInstance . m_EndWaters[1];
						}
						if(HasCurrentDirection( emptyDirs, Direction.left )){
							cvd.data = Engine.EngineInstance . m_EndWaters[2];
						}
					}else if(myDir == 2){
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.data = Engine.EngineInstance . m_EndWaters[1];
						}
						if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.data = Engine.EngineInstance . m_EndWaters[2];
						}
					}else if(myDir == 3){
						if(HasCurrentDirection( emptyDirs, Direction.forward )){
							cvd.data = Engine.EngineInstance . m_EndWaters[1];
						}
						if(HasCurrentDirection( emptyDirs, Direction.back )){
							cvd.data = Engine.EngineInstance . m_EndWaters[2];
						}
					}
				}else if(emptyDirs.Count == 4){
					cvd.data = Engine.EngineInstance . m_EndWaters[3];
					cvd.dir = myDir;
				}
				break;
			}
			return cvd;
		}

		/// <summary>
		/// Returns true when this call already rewrote or erased the voxel, so that UpdateWater
		/// skips reshaping it. A Source never changes here; it only checks below to clear bNotDrop.
		/// </summary>
		bool WaterNeedChange(Chunk chunk, Index voxelIndex){
			CustomVoxelData voxelData = chunk.GetVoxel( voxelIndex );
			bool bChanged;
			int i;
			Index adjIndex;
			CustomVoxelData adjVoxelData;
			Voxel adjVoxel;
			VoxelWaterEvents adjVWE;

			bChanged = false;

			if(m_type == Type.Source){
				if(bNotDrop){
					adjIndex = chunk . GetAdjacentIndex(voxelIndex, Direction.down);
					adjVoxelData = chunk.GetVoxel( adjIndex );
					adjVoxel = Engine.GetVoxelType(adjVoxelData.data);
					adjVWE = adjVoxel.GetComponent< VoxelWaterEvents >();

					if(adjVWE == null && adjVoxelData.data != 0 && !adjVoxel.VPlant){
						bNotDrop = false;
					}
				}
				return false;
			}

			// A Middle or End without a parent is erased and its neighbours queued, so each child
			// that then lacks a parent erases itself in turn down the chain.
			if(!HasParent( chunk, voxelIndex )){	
			  chunk.SetVoxel( voxelIndex, 0, 0 );
			  Engine.EngineInstance.AddAdjacentWatersToUpdate( chunk, voxelIndex );
			  return true;
			}
			
			// The first reason to change ends the scan, so sides after it are not checked,
			// including any pending bNotDrop check.
			for(i=0; i<6; i++){
				adjIndex = chunk . GetAdjacentIndex(voxelIndex, (Direction)i);
				adjVoxelData = chunk.GetVoxel( adjIndex );
				adjVoxel = Engine.GetVoxelType(adjVoxelData.data);
				adjVWE = adjVoxel.GetComponent< VoxelWaterEvents >();
				
				// Water above resets the block. So does a Source beside it that is not its parent,
				// or a neighbour flowing a different way.
				if((Direction)i == Direction.down){ // check if bottom has solid block, so not drop
					if(adjVWE == null && adjVoxelData.data != 0 && !adjVoxel.VPlant){
						bNotDrop = false;
					}
				}else if(adjVWE != null){
					if((Direction)i == Direction.up){
						bChanged = true;
						break;
					}
					// A parent is skipped first, so only a Source that is not this voxel's parent
					// forces the change.
					if(IsParent(voxelData.dir, adjVoxelData.dir, (Direction)i, adjVWE.m_type))
						continue;
					
					if(adjVWE.m_type == Type.Source){
						bChanged = true;
						break;
					}
					
					// A water neighbour with a different dir also forces it; for example, a Middle
					// with dir 0 beside an End with dir 2 changes.
					if(voxelData.dir != adjVoxelData.dir){
						bChanged = true;
						break;
					}
				}else if(IsForward(voxelData.dir, (Direction)i) && !adjVoxel.VPlant && adjVoxel.VTransparency != Transparency.semiTransparent){
					bChanged = true;
					break;
				}
			}

			// The voxel becomes a point source (m_SourceTopWaters[0], dir 0) and is queued again
			// along with its neighbours, so its shape and theirs are recomputed under source
			// rules.
			if(bChanged){
				chunk . SetVoxel( voxelIndex, Engine.EngineInstance.m_SourceTopWaters[0], 0 );
				Engine.EngineInstance . StartCoroutine( Engine.EngineInstance . IEAddWaterVoxelToUpdate(chunk.GetVoxelInfo( voxelIndex )) );
				Engine.EngineInstance.AddAdjacentWatersToUpdate( chunk, voxelIndex );
			}

			return bChanged;
		}

		/// <summary>
		/// Checks the neighbours at Direction values 2 to 5; the first water neighbour that
		/// IsParent accepts returns true.
		/// </summary>
		bool HasParent(Chunk chunk, Index voxelIndex){
			CustomVoxelData voxelData = chunk.GetVoxel( voxelIndex );
			
			CustomVoxelData adjVoxelData;
			Index adjIndex;
			Voxel adjVoxel;
			VoxelWaterEvents adjVWE;
			for(ushort i=2; i<6; i++){
				adjIndex = chunk . GetAdjacentIndex(voxelIndex, (Direction)i);
				adjVoxelData = chunk.GetVoxel( adjIndex );
				adjVoxel = Engine.GetVoxelType(adjVoxelData.data);
				adjVWE = adjVoxel.GetComponent< VoxelWaterEvents >();
				
				if(adjVWE != null && IsParent(voxelData.dir, adjVoxelData.dir, (Direction)i, adjVWE.m_type))
					return true;
			}

			return false;
		}//has Parent?

		/// <summary>
		/// Only the voxel directly above counts, and only if its type carries a VoxelWaterEvents
		/// component.
		/// </summary>
		bool IsUnderWater(Chunk chunk, Index voxelIndex){
			CustomVoxelData voxelData = chunk.GetVoxel( voxelIndex );
			VoxelWaterEvents adjVWE;
			CustomVoxelData adjVoxelData;
			Index adjIndex = chunk . GetAdjacentIndex(voxelIndex, Direction.up);
			adjVoxelData = chunk.GetVoxel( adjIndex );
			Voxel adjVoxel = Engine.GetVoxelType(adjVoxelData.data);
			adjVWE = adjVoxel.GetComponent< VoxelWaterEvents >();

			if(adjVWE != null)
				return true;

			return false;
		}//is under water?

		/// <summary>
		/// Gives the side that a piece with this dir flows toward: forward for 0, back for 1, left
		/// for 2, right for 3. Other dir values have no flow side.
		/// </summary>
		bool IsForward(ushort dir, Direction adjDirection){
			if(dir == 0){ //bottom to front
				if(adjDirection == Direction.forward)
					return true;
			}else if(dir == 1){ //top to back
				if(adjDirection == Direction.back)
					return true;
			}else if(dir == 2){ //bottom to left
				if(adjDirection == Direction.left)
					return true;
			}else if(dir == 3){ //top to right
				if(adjDirection == Direction.right)
					return true;
			}

			return false;
		}//Forward Check
		/// <summary>
		/// True when the water neighbour on side adjDirection feeds this voxel. It must sit
		/// opposite the IsForward side, except for a dir outside 0 to 3, where the side test is
		/// skipped. A Middle is then fed only by a Source, and an End only by a Middle with the
		/// same dir; a Source never has a parent. For example, a Middle with dir 3 and a Source on
		/// its left gives true.
		/// </summary>
		bool IsParent(ushort dir, ushort adjDir, Direction adjDirection, Type adjWaterType){
			
			if(dir == 0){ //bottom to front
				if(adjDirection != Direction.back)
					return false;
			}else if(dir == 1){ //top to back
				if(adjDirection != Direction.forward)
					return false;
			}else if(dir == 2){ //bottom to left
				if(adjDirection != Direction.right)
					return false;
			}else if(dir == 3){ //top to right
				if(adjDirection != Direction.left)
					return false;
			}
			
			if(m_type == Type.Middle){
				if(adjWaterType == Type.Source){

					return true;
				}

			}else if(m_type == Type.End){

				if(dir != adjDir) //Can't support water with different direction.
					return false;

				if(adjWaterType == Type.Middle){

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Handles one queued voxel. voxelData is read before WaterNeedChange can rewrite the
		/// voxel; a true result means the voxel was already replaced or erased, so shaping is
		/// skipped.
		/// </summary>
		public void UpdateWater(Chunk chunk, Index voxelIndex){
			List< Direction > emptyDirs = new List< Direction >();

			CustomVoxelData voxelData = chunk.GetVoxel( voxelIndex );
			if(!WaterNeedChange( chunk, voxelIndex )){
				Index adjIndex;
				ushort adjData;
				for(ushort i=0; i<6; i++){
					adjIndex = chunk . GetAdjacentIndex(voxelIndex, (Direction)i);
					adjData = chunk.GetVoxel( adjIndex ).data;
					
					if(NeedWaterSide(adjData, (Direction)i, voxelData.dir)){
						//Yes We need water.
						PutAdjacentWater(chunk, adjIndex, (Direction)i);
					}
					
					// Read again because PutAdjacentWater may have just filled this side, and the
					// new water must count toward the shape.
					adjData = chunk.GetVoxel( adjIndex ).data;
					if(NeedEmptySide(adjData, (Direction)i, voxelData.dir, chunk.GetVoxel(adjIndex).dir)){
						//it's empty so, needwater.
						emptyDirs.Add((Direction)i);
					}
				}
				
				CustomVoxelData NewWaterData = GetCurrentWater(m_type, emptyDirs, voxelData.dir);

				// Neighbours are queued only when the id or dir actually changes, so an unchanged
				// shape queues nothing further.
				if(voxelData.data != NewWaterData.data || voxelData.dir != NewWaterData.dir)
					Engine.EngineInstance.AddAdjacentWatersToUpdate( chunk, voxelIndex );

				chunk.SetVoxel( voxelIndex, NewWaterData.data, NewWaterData.dir );
			}

			// This component's GameObject is destroyed after every call, whether or not the voxel
			// was reshaped.
			GameObject.Destroy( gameObject );
		}

		/// <summary>
		/// Fills one neighbour and queues it for its own update. Sideways, a Source places a Middle
		/// and a Middle places an End, with dir chosen so that this voxel sits on the new piece's
		/// parent side: water placed to the right gets dir 3, whose parent side is left.
		/// </summary>
		void PutAdjacentWater(Chunk chunk, Index adjIndex, Direction direction){
			CustomVoxelData WaterData = new CustomVoxelData(0,0);
			if(m_type == Type.Source){
				WaterData.data = Engine.EngineInstance.m_MiddleWaters[0];
			}else if(m_type == Type.Middle){
				WaterData.data = Engine.EngineInstance.m_EndWaters[0];
			}else if(m_type == Type.End && direction != Direction.down)
				return;

			if(direction == Direction.forward){
				WaterData.dir = 0;
			}else if(direction == Direction.back){
				WaterData.dir = 1;
			}else if(direction == Direction.left){
				WaterData.dir = 2;
			}else if(direction == Direction.right){
				WaterData.dir = 3;
			}else{
				// Downward, every kind places m_SourceBottomWaters[0] with dir 0. An End never
				// reaches here sideways because of the early return above.
				WaterData.data = Engine.EngineInstance.m_SourceBottomWaters[0];
				WaterData.dir = 0;
			}
			chunk.SetVoxel( adjIndex, WaterData.data, WaterData.dir );
			Engine.EngineInstance . StartCoroutine( Engine.EngineInstance . IEAddWaterVoxelToUpdate(chunk.GetVoxelInfo( adjIndex )) );
		}

		/// <summary>
		/// Returns the lower-case name of a direction, or an empty string for any other value.
		/// </summary>
		string DirectionToString(Direction dir){
			if(dir == Direction.back)
				return "back";
			else if(dir == Direction.forward)
				return "forward";
			else if(dir == Direction.down)
				return "down";
			else if(dir == Direction.up)
				return "up";
			else if(dir == Direction.left)
				return "left";
			else if(dir == Direction.right)
				return "right";
			return string.Empty;
		}
	}
}
