/*
 * All waves of a map, one Wave per row of the map's wave table in id order. A countdown runs
 * before each wave and starts it at 0; Next starts the next wave at once. When the last wave has
 * been cleared and the player still has lives, OnGameBeaten is raised, once.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using PokeData;

namespace PokeTD
{
    class Waves
    {
        List<Wave> waves = new List<Wave>();
        int nextWave = 0;
        float secondTimer = 0;
        bool gameBeaten = false;
        Player player;
        SoundEffect waveBeatenSound;

        public event GameBeatenEventHandler OnGameBeaten;

        /// <summary>
        /// Seconds until the next wave starts; 0 once every wave has started.
        /// </summary>
        public int secondsToNextWave;

        public List<Wave> WavesList
        {
            get { return waves; }
        }

        public Waves(Map map, Player player, List<Texture2D> creepTextures, List<SoundEffect> creepSounds, SoundEffect waveBeatenSound)
        {
            this.player = player;
            this.waveBeatenSound = waveBeatenSound;

            foreach (WavesDS.WavesRow row in Globals.waveDS.Waves.OrderBy(r => r.id))
            {
                Wave wave = new Wave(map, player, creepTextures[row.CreepType], row.id, row.Name, row.CreepType, row.CreepCount,
                    row.SecondsToNextWave, row.SpawnTime, creepSounds[row.CreepType]);
                wave.OnWaveCleared += (sender, e) => this.waveBeatenSound.Play();
                waves.Add(wave);
            }

            if (waves.Count > 0)
                secondsToNextWave = waves[0].SecondsToNextWave;
        }

        /// <summary>
        /// Starts the next wave at once, and the countdown to the one after it.
        /// </summary>
        public void Next()
        {
            if (nextWave >= waves.Count)
                return;

            waves[nextWave].Start();
            nextWave++;
            secondsToNextWave = nextWave < waves.Count ? waves[nextWave].SecondsToNextWave : 0;
            secondTimer = 0;
        }

        /// <summary>
        /// Re-routes the creeps of every wave after a tower was placed or sold.
        /// </summary>
        public void UpdatePaths()
        {
            foreach (Wave wave in waves)
                wave.UpdatePaths();
        }

        public void Update(GameTime gameTime)
        {
            if (nextWave < waves.Count)
            {
                secondTimer += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (secondTimer >= 1)
                {
                    secondTimer -= 1;
                    secondsToNextWave--;
                }
                if (secondsToNextWave <= 0)
                    Next();
            }

            foreach (Wave wave in waves)
                wave.Update(gameTime);

            if (!gameBeaten && waves.All(w => w.WaveCleared) && player.Lives > 0)
            {
                gameBeaten = true;
                if (OnGameBeaten != null)
                    OnGameBeaten(this, new GameBeatenEventArgs());
            }
        }

        public void Draw(SpriteBatch spriteBatch, SpriteFont font)
        {
            foreach (Wave wave in waves)
                wave.Draw(spriteBatch, font);
        }
    }
}
