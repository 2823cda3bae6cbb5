/*
 * A walnut that hangs at a fixed anchor point with no gravity, and the cosmetic objects it leaves
 * behind. Each tick WalnutShell is pulled toward attachedPos and pulses in size. In blizzard rooms
 * it tints toward freezeColor once the rain cycle passes its midpoint. BreakOpen runs when the
 * shell is pushed too far from its anchor, hit by a spear or an explosion, caught near a running
 * warp, or fully frozen. BreakOpen consumes the abstract object, spawns two WalnutPiece items plus
 * WalnutDebris halves and bits, then destroys the shell. On its first draw the shell adds a
 * WalnutRoots sprite, whose branches are grown once from the shell's ID seed.
 */
using System;
using RWCustom;
using UnityEngine;
using System.Linq;
using Random = UnityEngine.Random;

namespace MoreFlora
{
    public class WalnutShell : PhysicalObject, IDrawable
    {

        /// <summary>
        /// baseRotation is fixed per shell ID. offsetRotation is a temporary wobble added by hits
        /// and freeze twitches, and Update decays it back toward zero. darkness and lastDarkness
        /// let DrawSprites reapply the palette only when lighting changes.
        /// </summary>
        public float baseRotation, offsetRotation, darkness, lastDarkness;
        /// <summary>
        /// Set on the first DrawSprites call that has a room, so roots are created at most once per
        /// shell.
        /// </summary>
        public bool rootsSpawned;
        /// <summary>
        /// Scale factor between 1 and 1.3; it sizes the body chunk, the sprites and the debris.
        /// </summary>
        public float size;
        /// <summary>
        /// pulse advances by pulseSpeed/120 per tick and drives a 2.5% scale throb in DrawSprites.
        /// With pulseSpeed 1, one full sine period takes 240 ticks; with 0.75 it takes 320.
        /// </summary>
        public float pulse, pulseSpeed;
        /// <summary>
        /// Freeze progress from 0 to 1. Half of it, capped at 0.5, is the blend toward freezeColor,
        /// and at 1 the shell may burst.
        /// </summary>
        public float freezingCounter;
        /// <summary>
        /// WalnutShellFisob.Parse builds an AbstractConsumable, which the consume and placed-object
        /// checks rely on.
        /// </summary>
        public AbstractConsumable AbstrConsumable => (abstractPhysicalObject as AbstractConsumable)!;
        /// <summary>
        /// Rain-cycle timer value at which freezingCounter reaches 1.
        /// </summary>
        public int AllPlantsFrozenCycleTime;
        /// <summary>
        /// Anchor point the shell is pulled back to every tick; set in PlaceInRoom.
        /// </summary>
        public Vector2 attachedPos;
        public Color color;
        public Color blackColor;
        public Color freezeColor = new(0.07843137f, 0.3176471f, 0.6470588f);

        public WalnutShell(AbstractPhysicalObject abstractPhysicalObject) : base(abstractPhysicalObject)
        {
            // The random state is saved and the generator is seeded from the entity ID. Rotation,
            // pulse speed, size, colour and freeze time therefore come out the same each time this
            // shell is realized. Restoring the state afterwards leaves the global sequence as it
            // was. pulse is drawn after the restore, so only its phase varies between
            // realizations.
            Random.State state = Random.state;
            Random.InitState(this.abstractPhysicalObject.ID.RandomSeed);
            baseRotation = Random.Range(0f, 360f);
            pulseSpeed = Random.Range(0.75f, 1f);
            // Mathf.Lerp clamps its factor, so size always lands between 1 and 1.3.
            size = Mathf.Lerp(1f, 1.3f, Custom.PushFromHalf(Random.value, 0.5f));
            //color
            color = Custom.HSL2RGB(Mathf.Lerp(15, 60, Custom.PushFromHalf(Random.value, 0.25f)) / 360f, Mathf.Lerp(0.4f, 0.8f, Custom.PushFromHalf(Random.value, 0.25f)), Mathf.Lerp(0.2f, 0.6f, Custom.PushFromHalf(Random.value, 0.25f)));
            // The offset is -75 to about 1402 added to half the cycle length. With Random.value
            // 0.5, 1.5^-4 is about 0.198, giving a factor of 0.802 and an offset of about -75 +
            // 0.802 × 1575 ≈ 1189. Half of all draws give an offset above that.
            AllPlantsFrozenCycleTime = (int)(this.abstractPhysicalObject.world.rainCycle.cycleLength / 2 + Mathf.Lerp(-75, 1500, 1 - Mathf.Pow(Random.value + 1, -4)));
            Random.state = state;
            pulse = Random.value;

            // One body chunk of radius 14 × size that ignores other objects. Gravity is 0 because
            // Update holds the shell at its anchor instead.
            bodyChunks = new BodyChunk[1];
            bodyChunks[0] = new BodyChunk(this, 0, new Vector2(0f, 0f), 14f * size, 1f);
            bodyChunks[0].collideWithObjects = false;
            bodyChunkConnections = new BodyChunkConnection[0];
            airFriction = 0.996f;
            gravity = 0f;
            bounce = 0.4f;
            surfaceFriction = 0.95f;
            collisionLayer = 1;
            waterFriction = 0.91f;
            buoyancy = 1.1f;
        }

        /// <summary>
        /// Pull vector set by NearActiveWarp. Update passes it to BreakOpen on every trigger, so
        /// non-warp breaks use zero unless a warp was found earlier.
        /// </summary>
        public Vector2 warpBreakDirection = new(0, 0);
        /// <summary>
        /// Returns true when a warp point in the room is mid-sequence and within 2.5 times its pull
        /// radius of the shell. It records a quarter of the offset toward that warp as
        /// warpBreakDirection, and the first matching warp wins.
        /// </summary>
        private bool NearActiveWarp()
        {
            if (!ModManager.Watcher) { return false; }
            if (room != null)
            {
                if (room.warpPoints.Count > 0)
                {
                    for (int i = 0; i < room.warpPoints.Count; i++)
                    {
                        if (room.warpPoints[i].warpSequenceInProgress && Vector2.Distance(room.warpPoints[i].pos, firstChunk.pos) <= room.warpPoints[i].PullRadius * 2.5f)
                        {
                            warpBreakDirection = (room.warpPoints[i].pos - firstChunk.pos) * 0.25f;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override void HitByExplosion(float hitFac, Explosion explosion, int hitChunk)
        {
            base.HitByExplosion(hitFac, explosion, hitChunk);
            // Break chance is hitFac minus 0.1, so hitFac 0.1 or lower never breaks the shell and
            // hitFac 0.6 breaks it half the time. The push sends pieces away from the explosion,
            // scaled by hitFac × 0.25.
            if (Random.value < hitFac - 0.1f)
            {
                BreakOpen((explosion.pos - firstChunk.pos) * -hitFac * 0.25f);
            }
        }

        /// <summary>
        /// Turns the shell into two WalnutPiece items plus cosmetic debris, then destroys it. vel
        /// is scaled by a random 0.5 to 1 and added to each spawned piece's own scatter.
        /// </summary>
        public void BreakOpen(Vector2 vel)
        {
            // Marks the abstract consumable as consumed, which PlaceInRoom checks before using the
            // placed-object anchor.
            AbstrConsumable.Consume();
            room.PlaySound(SoundID.Seed_Cob_Open, firstChunk.pos, 1f, 2f);
            // Two real items, side -1 then 1, placed 3 px left and right of the centre and flung
            // outward and slightly downward.
            for(int i = 0; i < 2; i++)
            {
                int side = i == 0 ? -1 : 1;
                // Each piece is added to the abstract room before being realized.
                AbstractPhysicalObject piece = new(room.world, AbstractObjectType.WalnutPiece, null, abstractPhysicalObject.pos, room.game.GetNewID());
                room.abstractRoom.AddEntity(piece);
                piece.RealizeInRoom();
                WalnutPiece realizedPiece = piece.realizedObject as WalnutPiece;
                realizedPiece.firstChunk.HardSetPosition(firstChunk.pos + new Vector2(side * 3, 0));
                realizedPiece.firstChunk.vel = (Custom.RNV() + new Vector2(side * 0.5f, -0.5f)).normalized * UnityEngine.Random.Range(0.5f, 1.5f) + vel * UnityEngine.Random.Range(0.5f, 1f);
            }
            // Two cosmetic half-shells mirrored by side and rotated about 180° in opposite
            // directions. They are tinted by the same capped freeze blend as the shell.
            for(int i = 0; i < 2; i++)
            {
                int side = i == 0 ? -1 : 1;
                WalnutDebris debris = new(firstChunk.pos + new Vector2(side * 3, 0), (Custom.RNV() + new Vector2(side * 0.5f, -0.5f)).normalized * UnityEngine.Random.Range(0.5f, 1.5f) + vel * UnityEngine.Random.Range(0.5f, 1f), Color.Lerp(color, freezeColor, Mathf.Clamp(freezingCounter * 0.5f, 0f, 0.5f)), size * 1.1f * Random.Range(0.9f, 1.1f), side, "WalnutHalf" + (UnityEngine.Random.Range(0, 2) == 0 ? "A" : "B"), UnityEngine.Random.Range(170f, 190f) * side);
                room.AddObject(debris);
            }
            // Random.Range on ints excludes the upper bound, so 3 to 6 small bits are spawned.
            int count = UnityEngine.Random.Range(3,7);
            for(int i = 0; i < count; i++)
            {
                // Sprite B is picked one time in three and C two times in nine, which leaves A
                // four times in nine.
                string sprite = "A";
                if (UnityEngine.Random.Range(0,3) == 0) { sprite = "B";} else
                if (UnityEngine.Random.Range(0,3) == 0) { sprite = "C";} 
                // Bits are spread downward from 7.5 × size above the centre. With count 4 the
                // offsets are 7.5, 3.75, 0 and -3.75 times size.
                WalnutDebris debris = new(firstChunk.pos + new Vector2(0, (7.5f - (i / (float)count) * 15f) * size), Custom.RNV() * UnityEngine.Random.Range(0.5f, 1.5f) + vel * UnityEngine.Random.Range(0.5f, 1f), Color.Lerp(color, freezeColor, Mathf.Clamp(freezingCounter * 0.5f, 0f, 0.5f)), size * Random.Range(1f, 2f), Random.Range(0, 2) == 0 ? 1 : -1, "WalnutBit" + sprite, UnityEngine.Random.Range(0f, 360f));
                room.AddObject(debris);
            }
            Destroy();       
        }

        public override void Update(bool eu)
        {
            base.Update(eu);
            // Freezing runs in blizzard rooms, and once freezingCounter is above zero it keeps
            // updating in any room.
            if ((ModManager.DLCShared && room != null && room.roomSettings.DangerType == DLCSharedEnums.RoomRainDangerType.Blizzard) || freezingCounter > 0)
            {
                // InverseLerp clamps, so freezingCounter is 0 until the timer reaches half the
                // cycle and 1 from AllPlantsFrozenCycleTime on. With a 1189 offset, a timer 594
                // past mid-cycle gives about 0.5.
                freezingCounter = Mathf.InverseLerp(room.world.rainCycle.cycleLength / 2f, AllPlantsFrozenCycleTime, room.world.rainCycle.timer);
                // From half frozen, about one tick in 200 the shell clicks, jolts and twists,
                // harder the more it has frozen.
                if (freezingCounter >= 0.5f && Random.value < 0.005f)
                {
                    room.PlaySound(SoundID.Snail_Warning_Click, bodyChunks[0], false, 0.4f, Random.Range(1.6f, 2.2f));
                    bodyChunks[0].vel += Custom.RNV() * freezingCounter / 2f;
                    this.offsetRotation += Random.Range(-30f, 30f) * freezingCounter;
                }
            }
            pulse += 0.00833333333f * pulseSpeed;
            // This is a spring toward the anchor. Velocity blends 25% toward the offset and
            // position moves a quarter of the way, so the distance shrinks to 75% each tick.
            firstChunk.vel = Vector2.Lerp(firstChunk.vel, attachedPos - firstChunk.pos, 0.25f);
            firstChunk.pos = Vector2.Lerp(firstChunk.pos, attachedPos, 0.25f);
            offsetRotation = Mathf.Lerp(offsetRotation, 0, 0.1f);
            // The check follows the pull, so the shell breaks once something has pushed it more
            // than 20 px from its anchor (20 × 0.75 = 15). A fully frozen shell bursts with a 0.2%
            // chance per tick.
            if((attachedPos - firstChunk.pos).magnitude > 15 || (ModManager.Watcher && NearActiveWarp()) || (ModManager.DLCShared && freezingCounter >= 1 && Random.value < 0.002f))
            {
                BreakOpen(warpBreakDirection);
            }
        }

        public override void PlaceInRoom(Room placeRoom)
        {
            base.PlaceInRoom(placeRoom);
            // The placed object's position is used only when the shell is unconsumed and its index
            // lies inside the room's placed-object list. Otherwise the shell anchors at its tile's
            // middle, as it does with the -1 index from WalnutShellFisob.Parse.
            if (!AbstrConsumable.isConsumed && AbstrConsumable.placedObjectIndex >= 0 && AbstrConsumable.placedObjectIndex < placeRoom.roomSettings.placedObjects.Count)
            {
                attachedPos = placeRoom.roomSettings.placedObjects[AbstrConsumable.placedObjectIndex].pos;
            }
            else
            {
                attachedPos = placeRoom.MiddleOfTile(abstractPhysicalObject.pos);
            }
            // Hard-setting the position avoids a spring pull from an earlier position on the first
            // tick.
            firstChunk.HardSetPosition(attachedPos);
        }

        public void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
        {
            // Two sprites: the even index takes the shell colour and the odd index takes palette
            // black. ApplyPalette and DrawSprites both rely on this split.
            sLeaser.sprites = new FSprite[2];
            for(int i = 0; i < sLeaser.sprites.Length; i++)
            {
                sLeaser.sprites[i] = new FSprite("WalnutShell" + i, true);
            }
            AddToContainer(sLeaser, rCam, null);
        }

        public override void HitByWeapon(Weapon weapon)
        {
            base.HitByWeapon(weapon);
            // Only spears break the shell. Every weapon hit still sets a wobble of 25–50% of the
            // angle from weapon to shell, which Update then decays.
            if (weapon is Spear)
            {
                BreakOpen((weapon.firstChunk.pos - firstChunk.pos) * -0.025f);
            }
            this.offsetRotation = Mathf.Lerp(0f, Custom.AimFromOneVectorToAnother(weapon.firstChunk.pos, firstChunk.pos), UnityEngine.Random.Range(0.25f, 0.5f));
        }

        public void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
        {
            // Roots are created on the first draw in a room because the sky test needs the
            // camera's pixel colour. They appear only over a wall behind or a non-sky pixel, and
            // they use the back layer when there is a wall.
            if (room != null && rootsSpawned == false)
            {
                rootsSpawned = true;
                if (room.GetTile(attachedPos).wallbehind || rCam.PixelColorAtCoordinate(this.firstChunk.pos) != rCam.currentPalette.skyColor)
                {
                    WalnutRoots roots = new(attachedPos, room, abstractPhysicalObject.ID,room.GetTile(attachedPos).wallbehind);
                    room.AddObject(roots);
                }
            }
            Vector2 displayPos = Vector2.Lerp(firstChunk.lastPos, firstChunk.pos, timeStacker);
            lastDarkness = darkness;
            // Room darkness reduced by light exposure; the palette is reapplied only when this
            // value changes.
            darkness = rCam.room.Darkness(displayPos) * (1f - rCam.room.LightSourceExposure(displayPos));
            if (darkness != lastDarkness)
            {
                ApplyPalette(sLeaser, rCam, rCam.currentPalette);
            }
            for (int i = 0; i < sLeaser.sprites.Length; i++)
            {
                sLeaser.sprites[i].x = displayPos.x - camPos.x;
                sLeaser.sprites[i].y = displayPos.y - camPos.y;
                // Scale throbs by up to 2.5% around size.
                sLeaser.sprites[i].scale = this.size * (1 + 0.025f * Mathf.Sin(this.pulse * Mathf.PI));
                sLeaser.sprites[i].rotation = this.baseRotation + this.offsetRotation;
                // Even sprites are recoloured every frame, so the freeze tint (a blend capped at
                // 50%) overrides the untinted colour that ApplyPalette set.
                if (i % 2 == 0)
                {
                    sLeaser.sprites[i].color = Color.Lerp(Color.Lerp(this.color, this.freezeColor, Mathf.Clamp(this.freezingCounter * 0.5f, 0f, 0.5f)), this.blackColor, this.darkness);
                }
            }
            
            // Sprites are released when the shell is deleted or the camera shows another room.
            if (base.slatedForDeletetion || room != rCam.room)
            {
                sLeaser.CleanSpritesAndRemove();
            }
        }

        /// <summary>
        /// Odd sprites get pure palette black; even sprites blend the shell colour toward it by
        /// darkness.
        /// </summary>
        public void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
        {
            this.blackColor = palette.blackColor;
            for (int i = 0; i < sLeaser.sprites.Length; i++)
            {
                if (i % 2 == 1)
                {
                    sLeaser.sprites[i].color = this.blackColor;
                }
                else
                {
                    sLeaser.sprites[i].color = Color.Lerp(this.color, palette.blackColor, this.darkness);
                }
            }
        }

        public void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
        {
            // The default layer is Midground. Sprites are detached first, so this method can also
            // move them between containers.
            if (newContatiner == null)
            {
                newContatiner = rCam.ReturnFContainer("Midground");
            }
            for (int i = 0; i < sLeaser.sprites.Length; i++)
            {
                sLeaser.sprites[i].RemoveFromContainer();
            }
            for (int i = 0; i < sLeaser.sprites.Length; i++)
            {
                newContatiner.AddChild(sLeaser.sprites[i]);
            }
        }

        /// <summary>
        /// Short-lived cosmetic shell fragment with its own gravity, water drag, tile bouncing and
        /// spin. After about 100 ticks, or sooner once it has rested 30 ticks on the floor, it
        /// sinks and shrinks away.
        /// </summary>
        public class WalnutDebris : CosmeticSprite
        {

            public float rotation, lastRotation, rotVel, darkness, lastDarkness = -1f;
            public Color color, blackColor;
            public float scale;
            /// <summary>
            /// Set to +1 or -1; it multiplies the horizontal scale to mirror the sprite.
            /// </summary>
            public int flip;
            public string sprite;
            public SharedPhysics.TerrainCollisionData scratchTerrainCollisionData;
            /// <summary>
            /// counter rises every update and drives the sink and shrink. dissapearCounter counts
            /// ticks spent resting on the floor.
            /// </summary>
            public int counter;
            public int dissapearCounter;
            public string overrideSprite;

            public WalnutDebris(Vector2 pos, Vector2 vel, Color color, float scale, int flip, string sprite, float rotation)
            {
                // pos starts one step ahead of lastPos, so the first frame already shows movement.
                this.pos = pos + vel;
                this.lastPos = pos;
                this.vel = vel;
                this.color = color;
                this.scale = scale;
                this.flip = flip;
                this.sprite = sprite;
                this.rotation = rotation;
                this.lastRotation = this.rotation;
                // Spin has a random sign and a magnitude scaled by speed. A still piece spins at
                // most 5 and an 18 px/tick piece up to 26.
                rotVel = Mathf.Lerp(-1f, 1f, UnityEngine.Random.value) * Custom.LerpMap(vel.magnitude, 0f, 18f, 5f, 26f);
            }

            public override void Update(bool eu)
            {
                counter++;
                // Underwater the piece loses 8% of its speed per tick and sinks at a tenth of room
                // gravity. In air it loses only 0.1% and falls at 90%.
                if (room.PointSubmerged(pos))
                {
                    vel *= 0.92f;
                    vel.y -= room.gravity * 0.1f;
                    rotVel *= 0.965f;
                }
                else
                {
                    vel *= 0.999f;
                    vel.y -= room.gravity * 0.9f;
                }
                lastRotation = rotation;
                // Spin is scaled by the distance travelled, so a piece that stops moving stops
                // turning.
                rotation += rotVel * Vector2.Distance(lastPos, pos);

                // This catches a piece that jumped more than 3 px from open space into a solid
                // tile. The first solid tile along its path is found, and the rect collision's
                // corner D becomes the new position. The sign of corner B then picks which axis
                // bounces back at 15% speed.
                if (!Custom.DistLess(lastPos, pos, 3f) && room.GetTile(pos).Solid && !room.GetTile(lastPos).Solid)
                {

                    IntVector2? solidTile = SharedPhysics.RayTraceTilesForTerrainReturnFirstSolid(room, room.GetTilePosition(lastPos), room.GetTilePosition(pos));
                    FloatRect floatRect = Custom.RectCollision(pos, lastPos, room.TileRect(solidTile.Value).Grow(2f));
                    pos = floatRect.GetCorner(FloatRect.CornerLabel.D);
                    var collided = false;
                    if (floatRect.GetCorner(FloatRect.CornerLabel.B).x < 0f)
                    {
                        vel.x = Mathf.Abs(vel.x) * 0.15f;
                        collided = true;
                    }
                    else if (floatRect.GetCorner(FloatRect.CornerLabel.B).x > 0f)
                    {
                        vel.x = -Mathf.Abs(vel.x) * 0.15f;
                        collided = true;
                    }
                    else if (floatRect.GetCorner(FloatRect.CornerLabel.B).y < 0f)
                    {
                        vel.y = Mathf.Abs(vel.y) * 0.15f;
                        collided = true;
                    }
                    else if (floatRect.GetCorner(FloatRect.CornerLabel.B).y > 0f)
                    {
                        vel.y = -Mathf.Abs(vel.y) * 0.15f;
                        collided = true;
                    }
                    // A bounce trims spin by 20%. Above speed 3 it also adds a random kick
                    // proportional to the remaining spin.
                    if (collided)
                    {
                        rotVel *= 0.8f;
                        if (vel.magnitude > 3f)
                        {
                            rotVel += Mathf.Lerp(-1f, 1f, UnityEngine.Random.value) * 4f * UnityEngine.Random.value * Mathf.Abs(rotVel / 15f);
                        }
                    }
                }
                // Regular terrain collision with radius 3. Wall contact damps vertical speed by
                // 40%, and floor or ceiling contact damps horizontal speed by 40%.
                var tileCollisionData = scratchTerrainCollisionData.Set(pos, lastPos, vel, 3f, new IntVector2(0, 0), true);
                tileCollisionData = SharedPhysics.VerticalCollision(room, tileCollisionData);
                tileCollisionData = SharedPhysics.HorizontalCollision(room, tileCollisionData);
                pos = tileCollisionData.pos;
                vel = tileCollisionData.vel;
                if (tileCollisionData.contactPoint.x != 0)
                {
                    vel.y *= 0.6f;
                }
                if (tileCollisionData.contactPoint.y != 0)
                {
                    vel.x *= 0.6f;
                }
                // Resting on the floor below speed 1 counts toward disappearing. After 30 such
                // ticks counter is raised to at least 100, so the shrink starts at once.
                if (tileCollisionData.contactPoint.y < 0)
                {
                    rotVel *= 0.7f;
                    if (vel.magnitude < 1)
                    {
                        dissapearCounter++;
                        if (dissapearCounter > 30)
                        {
                            counter = Math.Max(counter, 100);
                        }
                    }
                }

                // Removed after 390 resting ticks, or once it passes -100 on either axis.
                if (dissapearCounter > 390 || pos.x < -100f || pos.y < -100f)
                {
                    Destroy();
                }
                base.Update(eu);
            }

            public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
            {
                sLeaser.sprites = new FSprite[2];
                // The sprite name plus 0 is the coloured part, and plus 1 is the black part.
                sLeaser.sprites[0] = new FSprite(sprite + "0", true);
                sLeaser.sprites[1] = new FSprite(sprite + "1", true);
                this.AddToContainer(sLeaser, rCam, null);
            }

            public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
            {
                var position = Vector2.Lerp(lastPos, pos, timeStacker);
                // fade runs from 0 to 1 as counter goes from 100 to 380, sinking the piece up to
                // 10 px. collapse runs over 190 to 390 and scales it to zero. At counter 290,
                // collapse is 0.5 and the piece is about 35% smaller.
                var fade = Mathf.InverseLerp(100f, 380f, counter + timeStacker);
                var collapse = Mathf.InverseLerp(190f, 390f, counter + timeStacker);
                position.y -= 10f * Mathf.Pow(fade, 1.5f);
                lastDarkness = darkness;
                darkness = rCam.room.Darkness(position) * (1f - rCam.room.LightSourceExposure(position));
                for (var i = 0; i < sLeaser.sprites.Length; i++)
                {
                    sLeaser.sprites[i].x = position.x - camPos.x;
                    sLeaser.sprites[i].y = position.y - camPos.y;
                    sLeaser.sprites[i].rotation = Mathf.Lerp(lastRotation, rotation, timeStacker);
                    sLeaser.sprites[i].scale = scale * Mathf.Lerp(1f, 0f, Mathf.Pow(collapse, 1.5f));
                    // scale sets both axes, so multiplying scaleX afterwards mirrors the sprite
                    // when flip is -1.
                    sLeaser.sprites[i].scaleX *= flip;
                }
                sLeaser.sprites[0].color = Color.Lerp(color, blackColor, darkness);
                sLeaser.sprites[1].color = blackColor;
                base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
            }

            public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
            {
                blackColor = palette.blackColor;
            }

            public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
            {
                // Always uses the Items layer, whatever container is passed.
                newContatiner = rCam.ReturnFContainer("Items");
                base.AddToContainer(sLeaser, rCam, newContatiner);
            }
        }

        /// <summary>
        /// Background root tendrils drawn around a shell's anchor, with a jagged disc at the
        /// centre. Six to nine branches are grown once from the shell's ID seed. Each branch is a
        /// chain of shrinking, turning segments that only step onto tiles of the chosen layer.
        /// </summary>
        public class WalnutRoots : CosmeticSprite
        {
            private Vector2[][] positions;
            private int seed;
            /// <summary>
            /// True when the shell has a wall behind it, which keeps roots on tiles with a wall
            /// behind. Otherwise roots stay on tiles without one whose pixel is not the sky colour.
            /// </summary>
            private bool layerTwo = false;
            /// <summary>
            /// Set after the first InitiateSprites, so later calls reuse the same root shapes.
            /// </summary>
            private bool initialized = false;

            public WalnutRoots(Vector2 pos, Room room, EntityID id, bool layerTwo)
            {
                this.pos = pos;
                this.lastPos = pos;
                this.layerTwo = layerTwo;
                this.seed = id.RandomSeed;
            }

            public override void InitiateSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam)
            {
                if (!this.initialized)
                {
                    // The generator is seeded from the shell's ID, with the global random state
                    // saved and restored, so the same shell always grows the same roots.
                    Random.State state = Random.state;
                    Random.InitState(this.seed);
                    Vector2 anchor = this.pos;
                    this.positions = new Vector2[Random.Range(6, 10)][];
                    Vector2 posStart = this.pos;
                    for (int i = 0; i < this.positions.GetLength(0); i++)
                    {
                        anchor = posStart;
                        // Later branches get more points. Branch i of n has between 1 +
                        // floor(3i/n) and 1 + floor(8i/n) points. With n = 8, branch 0 has a
                        // single point and branch 4 has 2 to 5.
                        this.positions[i] = new Vector2[Random.Range(1 + Mathf.FloorToInt(3 * (i / (float)this.positions.GetLength(0))), 2 + Mathf.FloorToInt(8 * (i / (float)this.positions.GetLength(0))))];
                        this.positions[i][0] = anchor;
                        float length = Random.Range(15f, 25f);
                        // Each branch's start angle gets up to 90° of random jitter either way.
                        float dir = (i - 1) / (float)(this.positions[i].Length - 1) * 360f;
                        dir += Random.Range(-90f, 90f);
                        bool prematureStop = false;
                        for (int j = 1; j < this.positions[i].Length; j++)
                        {
                            if (prematureStop)
                            {
                                this.positions[i][j] = this.positions[i][j - 1];
                            }
                            else
                            {
                                Vector2 nextPos = anchor + Custom.DegToVec(dir) * length;
                                int iter = 0;
                                // A step is rejected if its target tile is solid or on the wrong
                                // layer. The angle then turns 15° per try, alternating direction
                                // with j, for up to 10 tries.
                                while ((!(room.GetTile(nextPos).wallbehind == this.layerTwo && (this.layerTwo || rCam.PixelColorAtCoordinate(nextPos) != rCam.currentPalette.skyColor)) || room.GetTile(nextPos).Solid) && iter < 10)
                                {
                                    dir += ((j % 2 == 0) ? -15f : 15f);
                                    nextPos = anchor + Custom.DegToVec(dir) * length;
                                    iter++;
                                }
                                // After 10 failed turns the branch stops, and its remaining points
                                // repeat the last one, giving zero-length segments.
                                if (iter >= 10)
                                {
                                    prematureStop = true;
                                    this.positions[i][j] = this.positions[i][j - 1];
                                }
                                else
                                {
                                    this.positions[i][j] = nextPos;
                                    // After a successful step the branch turns 45–90° to a random
                                    // side and its step length shrinks to 60–90%, so 20 px becomes
                                    // 12 to 18 px.
                                    dir += Random.Range(45f, 90f) * ((Random.Range(0, 2) != 0) ? 1 : -1);
                                    length *= Random.Range(0.6f, 0.9f);
                                    anchor = this.positions[i][j];
                                }
                            }
                        }
                    }
                    Random.state = state;
                    this.initialized = true;
                }
                // Sprite 0 is a jagged disc at the anchor, and its scale is not seeded. Sprite i +
                // 1 is a long mesh with one segment per point of branch i.
                sLeaser.sprites = new FSprite[this.positions.GetLength(0) + 1];
                sLeaser.sprites[0] = new FSprite("Futile_White", true);
                sLeaser.sprites[0].shader = rCam.game.rainWorld.Shaders["JaggedCircle"];
                sLeaser.sprites[0].scale = UnityEngine.Random.Range(0.4f, 0.6f);
                for (int i = 1; i < this.positions.GetLength(0) + 1; i++)
                {
                    sLeaser.sprites[i] = TriangleMesh.MakeLongMesh(this.positions[i - 1].Length, true, false);
                }
                this.AddToContainer(sLeaser, rCam, null);
            }

            public override void DrawSprites(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, float timeStacker, Vector2 camPos)
            {
                sLeaser.sprites[0].x = this.pos.x - camPos.x;
                sLeaser.sprites[0].y = this.pos.y - camPos.y;
                // Each point j writes quad vertices 4j to 4j + 3, joining the previous point at
                // its width to this point at a new width. That width narrows from 2 at the base to
                // 1 by the branch's midpoint.
                for (int i = 0; i < this.positions.Length; i++)
                {
                    Vector2 prev = this.positions[i][0];
                    float prevWidth = 1.5f;
                    for (int j = 0; j < this.positions[i].Length; j++)
                    {
                        float perc = j / (float)(this.positions[i].Length - 1);
                        float width = Custom.LerpMap(perc, 0f, 0.5f, 2f, 1f);
                        Vector2 next = this.positions[i][j];
                        Vector2 normalized = (prev - next).normalized;
                        Vector2 perpendicularVector = Custom.PerpendicularVector(normalized);
                        // The direction is taken from the raw point before it is snapped to a
                        // pixel centre.
                        next = new Vector2(Mathf.Floor(next.x) + 0.5f, Mathf.Floor(next.y) + 0.5f);
                        (sLeaser.sprites[i + 1] as TriangleMesh).MoveVertice(j * 4, prev - perpendicularVector * prevWidth - camPos);
                        (sLeaser.sprites[i + 1] as TriangleMesh).MoveVertice(j * 4 + 1, prev + perpendicularVector * prevWidth - camPos);
                        // The last point writes a single tip vertex instead of two.
                        if (j == this.positions[i].Length - 1)
                        {
                            (sLeaser.sprites[i + 1] as TriangleMesh).MoveVertice(j * 4 + 2, next - camPos);
                        }
                        else
                        {
                            (sLeaser.sprites[i + 1] as TriangleMesh).MoveVertice(j * 4 + 2, next - perpendicularVector * width - camPos);
                            (sLeaser.sprites[i + 1] as TriangleMesh).MoveVertice(j * 4 + 3, next + perpendicularVector * width - camPos);
                        }
                        prev = next;
                        prevWidth = width;
                    }
                }
                // Released when deleted or when the camera leaves the room.
                if (base.slatedForDeletetion || this.room != rCam.room)
                {
                    sLeaser.CleanSpritesAndRemove();
                }
                base.DrawSprites(sLeaser, rCam, timeStacker, camPos);
            }

            public override void ApplyPalette(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, RoomPalette palette)
            {
                for (int i = 0; i < sLeaser.sprites.Length; i++)
                {
                    // All sprites share one colour, 87.5% of the way from fog colour to black.
                    sLeaser.sprites[i].color = Color.Lerp(palette.fogColor, palette.blackColor, 0.875f);
                }
            }

            public override void AddToContainer(RoomCamera.SpriteLeaser sLeaser, RoomCamera rCam, FContainer newContatiner)
            {
                // Always drawn on the Background layer, whatever container is passed.
                newContatiner = rCam.ReturnFContainer("Background");
                base.AddToContainer(sLeaser, rCam, newContatiner);
            }
        }
    }
}
