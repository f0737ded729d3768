/*
 * Runs the 300-pixel side panel beside the map, which shows lives, money, a countdown to the next
 * wave, a paged table of buyable base towers and a detail view for one tower. It has three states:
 * none, BuyTower (entered by clicking a buy-table entry) and UpgradeTower (entered by clicking a
 * tower on the map). Those states decide which of the Kaufen, Entwickeln and Verkaufen buttons are
 * drawn, updated and enabled, and which tower the TowerDetail describes. Update must run before
 * Draw, because Update builds NextWaveString. The constructor fills page 0 of the buy table, and
 * the paging buttons rebuild the entries and the nextpagepossible flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using PokeData;

namespace PokeTD
{
    class Dashboard
    {
        #region Felder

        Dictionary<string, Texture2D> DashboardTextures; // Alle Texturen des Dashboards.
        private SpriteFont font;
        private SpriteFont smallfont;
        private Texture2D background;
        private String NextWaveString; // Für die Anzeige bis zur nächsten Welle.
        private Dictionary<string, Texture2D> TowerBuyTextures; // Texturen der Türme, die gekauft werden können.
        private int page; // Aktuelle Anzeigeseite. Wird für Vor und Zurück gebraucht.
        private Texture2D rangetexture;

        List<BuyTableEntry> entries; // Türme die man somit kaufen kann.
        BuyTableEntry _chosenTower; // Der tower der im Tauschhandel gewählt wird.

        TowerDetail towerDetail;
        /// <summary>
        /// Setting null clears the current entry's frame, returns the panel to none and drops the
        /// detail view; it dereferences the previous _chosenTower, so a tower must already have
        /// been chosen.
        /// </summary>
        public BuyTableEntry ChosenTower
        {
            get { return _chosenTower; }
            set
            {
                if (value == null)
                {
                    _chosenTower.Chosen = false;
                    _state = DashboardState.none;
                    towerDetail = null;
                }
                _chosenTower = value;
            }
        }

        public DashboardState State
        {
            get { return _state; }
            set { _state = value; }
        }

        Waves waves;
        Texture2D _chosenframe;

        Player player;

        /// <summary>
        /// The tower last clicked on the map; the sell, upgrade and range-circle code act on it
        /// while the state is UpgradeTower.
        /// </summary>
        Tower _selectedTower;

        public Tower SelectedTower
        {
            get { return _selectedTower; }
            set { _selectedTower = value; }
        }

        /// <summary>
        /// List of type textures passed unchanged into every TowerDetail the panel creates.
        /// </summary>
        List<Texture2D> TypeTextures;

        /// <summary>
        /// The paging handlers reach the page buttons by index, so the order of the Add calls below
        /// (pause, wave, next, previous, buy, upgrade, sell) must be kept.
        /// </summary>
        List<DashboardButton> buttons; // Die Buttons der Dashbords.

        public event ClickedEventArgsHandler OnPauseClicked;

        bool nextpagepossible = true; // Kann die Tauschhandelseiten noch einmal geblättert werden?
        DashboardState _state = DashboardState.none; // Der Zustand des Dashboards.

        #endregion Felder

        #region Konstruktor

        ///<summary>
        ///Der Konstruktor. Initialisiert das Dashboard.
        /// -Initialisiert Buttons und verdrahtet sich auf die Buttons Click Events.
        /// -Lädt alle zum Zeichnen benötigten Texturen.
        ///</summary>
        public Dashboard(Dictionary<string, Texture2D> DashboardTextures, Dictionary<string, Texture2D> TowerBuyTextures,
            List<Texture2D> typeText, SpriteFont font, SpriteFont smallfont, Waves w, Player p,Texture2D rangetex)
        {
            // Each button's click event is routed to a handler in this class; the Kaufen and
            // Entwickeln buttons share one rectangle because Draw shows at most one of them per
            // state.
            buttons = new List<DashboardButton>();

            this.TowerBuyTextures = TowerBuyTextures;
            this.DashboardTextures = DashboardTextures;
            TypeTextures = typeText;
            waves = w;
            player = p;
            entries = new List<BuyTableEntry>();

            DashboardButton menubutton = new DashboardButton("Pause", true, new Rectangle(15, 370, 75, 20));
            menubutton.DashboardButtonClicked += new DashboardButtonEventHandler(menubutton_clicked);
            DashboardButton wavebutton = new DashboardButton("Weiter", true, new Rectangle(100, 370, 75, 20));
            wavebutton.DashboardButtonClicked += new DashboardButtonEventHandler(wavebutton_DashboardButtonClicked);

            DashboardButton nextpagebutton = new DashboardButton(">>>", true, new Rectangle(100, 235, 75, 20));
            nextpagebutton.DashboardButtonClicked += new DashboardButtonEventHandler(NextPageButton_DashboardButtonClicked);

            // Starts inactive because the table opens on page 0.
            DashboardButton previouspagebutton = new DashboardButton("<<<", false, new Rectangle(15, 235, 75, 20));
            previouspagebutton.DashboardButtonClicked += new DashboardButtonEventHandler(PrevPageButton_DashboardButtonClicked);

            DashboardButton kaufenbutton = new DashboardButton("Kaufen", true, new Rectangle(15, 665, 75, 20));
            kaufenbutton.DashboardButtonClicked += new DashboardButtonEventHandler(KaufenButton_DashboardButtonClicked);

            DashboardButton upgradebutton = new DashboardButton("Entwickeln", false, new Rectangle(15, 665, 75, 20));
            upgradebutton.DashboardButtonClicked += new DashboardButtonEventHandler(UpgradeButton_DashboardButtonClicked);

            DashboardButton sellbutton = new DashboardButton("Verkaufen", false, new Rectangle(100, 665, 75, 20));
            sellbutton.DashboardButtonClicked += new DashboardButtonEventHandler(VerkaufenButton_DashboardButtonClicked);

            buttons.Add(menubutton);
            buttons.Add(wavebutton);
            buttons.Add(nextpagebutton);
            buttons.Add(previouspagebutton);
            buttons.Add(kaufenbutton);
            buttons.Add(upgradebutton);
            buttons.Add(sellbutton);

            this.font = font;
            this.smallfont = smallfont;

            // The dictionary must contain the dashboard, chosenframe, dbbHover, dbbInactive,
            // dbbNormal, dbbPressed, pokedollar and pokedollar_small keys, or the indexer throws
            // when the key is used.
            background = DashboardTextures["dashboard"];
            _chosenframe = DashboardTextures["chosenframe"];

            rangetexture = rangetex;
            foreach (DashboardButton button in buttons)
            {
                button.hoverTexture = DashboardTextures["dbbHover"];
                button.inactiveTexture = DashboardTextures["dbbInactive"];
                button.normalTexture = DashboardTextures["dbbNormal"];
                button.pressedTexture = DashboardTextures["dbbPressed"];
                button.textColor = Color.White;
                button.Font = smallfont;
            }

            // Builds page 0 and sets nextpagepossible, which the next line uses to disable paging
            // forward when the first page is not full.
            updateTowerBuyTable();
            if (!nextpagepossible)
                nextpagebutton.isActive = false;
        }

        #endregion Konstruktor

        #region Eigenschaften

        public int Page
        {
            get { return page; }
            set { page = value; }
        }

        #endregion Eigenschaften

        #region Ereignisbehandlung

        ///<summary>
        ///Behandelt das Clicken, auf den Button um einen Turm zu verkaufen.
        ///</summary>
        void VerkaufenButton_DashboardButtonClicked(object Sender, DashboardButtonEventArgs e)
        {
            // Removes the selected tower from the player, then recomputes the creep paths for the
            // map without it, and leaves UpgradeTower so the panel no longer points at a removed
            // tower.
            player.RemoveTower(_selectedTower);
            waves.UpdatePaths();
            _state = DashboardState.none;
        }

        ///<summary>
        ///Behandelt das Clicken, auf den Button um einen Turm zu upgraden.
        ///</summary>
        void UpgradeButton_DashboardButtonClicked(object Sender, DashboardButtonEventArgs e)
        {
            // Upgrading keeps the panel in UpgradeTower; Update disables this button when money is
            // short or the tower's UpgradeTo is -1.
            player.UpgradeTower(_selectedTower);
        }

        ///<summary>
        ///Behandelt das Clicken, auf den Button um einen Turm zu kaufen.
        ///</summary>
        void KaufenButton_DashboardButtonClicked(object Sender, DashboardButtonEventArgs e)
        {
            // Ends the BuyTower state, which hides the Kaufen button and the detail view.
            _state = DashboardState.none;
        }

        ///<summary>
        ///Behandelt das clicken auf den Button um eine Seite des Tauschmenüs
        ///zurück zu blättern.
        ///</summary>
        void PrevPageButton_DashboardButtonClicked(object Sender, DashboardButtonEventArgs e)
        {
            // Moves back first and then rebuilds, so the page test and the refreshed entries both
            // refer to the new page.
            DashboardButton prevbutton = (DashboardButton)Sender;
            PreviousTowerPage();
            updateTowerBuyTable();

            if (page == 0)
            {
                prevbutton.isActive = false;
            }
            else
            {
                prevbutton.isActive = true;
            }
            // After stepping back a later page exists, so the next-page button (index 2) is
            // enabled again.
            buttons[2].isActive = true;
        }

        ///<summary>
        ///Behandelt das clicken auf den Button um eine Seite des Tauschmenüs
        ///nach vorne zu blättern.
        ///</summary>
        void NextPageButton_DashboardButtonClicked(object Sender, DashboardButtonEventArgs e)
        {
            DashboardButton nextbutton = (DashboardButton)Sender;
            NextTowerPage();
            // NextTowerPage reads the flag for the current page, and updateTowerBuyTable then sets
            // it for the new page; the button state below depends on that order. For example, with
            // 8 base towers, page 1 holds 2 entries, so the flag becomes false and the button is
            // disabled.
            updateTowerBuyTable();

            if (nextpagepossible == false)
            {
                nextbutton.isActive = false;
            }
            else
            {
                nextbutton.isActive = true;
            }
            // After moving forward a previous page exists, so the previous-page button (index 3)
            // is enabled.
            buttons[3].isActive = true;
        }

        ///<summary>
        ///Behandelt das clicken auf den Button um die Wellen zu starten.
        ///</summary>
        void wavebutton_DashboardButtonClicked(object Sender, DashboardButtonEventArgs e)
        {
            waves.Next();
        }

        #endregion Ereignisbehandlung

        #region Methoden
        ///<summary>
        ///Zeichnet sich selbst.
        ///</summary>
        public void Draw(SpriteBatch spriteBatch)
        {
            // The range circle is drawn before the panel background so that the panel covers any
            // part of it that reaches into the 300-pixel strip. The tower centre is shifted by the
            // map's RenderRoot, then by the range up and left. Example: centre (100,100), root
            // (300,0), range 50 give the rectangle (350,50,100,100), drawn at alpha 50.
            if (_state == DashboardState.UpgradeTower)
            {
                Vector2 drawpos = _selectedTower.Center + player.Map.RenderRoot - new Vector2((int)_selectedTower.Range, (int)_selectedTower.Range);
                Rectangle drawrect = new Rectangle((int)drawpos.X, (int)drawpos.Y, (int)_selectedTower.Range * 2, (int)_selectedTower.Range * 2);
                spriteBatch.Draw(rangetexture, drawrect, new Color(255, 255, 255, 50));
            }

            spriteBatch.Draw(background, new Rectangle(0, 0, 300, 700), Color.White);    // Zeichnet den Rolex-verschmutzen Hintergrund.

            spriteBatch.DrawString(font, "Leben: " + player.Lives, new Vector2(10, 260), Color.Black);  // Lebensanzeige, Schrift.
            spriteBatch.DrawString(font, "Nächste Welle in: " + NextWaveString, new Vector2(10, 280), Color.Black); // Textstring für Zeit bis zu nächste Welle.
            String ges = "Geld: " + player.Money + " ";

            spriteBatch.DrawString(font, ges, new Vector2(10, 300), Color.Black);
            // The money icon is placed right after the measured width of the money text, which
            // ends with a space, and 6 pixels lower than the text.
            spriteBatch.Draw(DashboardTextures["pokedollar"], new Vector2(10 + font.MeasureString(ges).X, 306), Color.Black); // Geldanzeige.

            // towerDetail is set every time the state becomes BuyTower or UpgradeTower, so it
            // exists whenever this branch runs.
            if (_state == DashboardState.BuyTower || _state == DashboardState.UpgradeTower)  // Details des gewählten Tower zeichnen.
                towerDetail.Draw(spriteBatch, DashboardTextures["pokedollar_small"]);

            foreach (DashboardButton button in buttons)
            {
                // Buttons are matched by caption, so renaming a caption moves that button into the
                // default branch, where it is always drawn.
                switch (button.Caption)             // Zeichnet die Dashboard Buttons, dabei je nach Zustand einzeln.
                {
                    case "Kaufen":
                        if (_state == DashboardState.BuyTower)
                            button.Draw(spriteBatch);
                        break;
                    case "Entwickeln":
                        if (_state == DashboardState.UpgradeTower)
                            button.Draw(spriteBatch);
                        break;
                    case "Verkaufen":
                        if (_state == DashboardState.UpgradeTower)
                            button.Draw(spriteBatch);
                        break;
                    default:
                        button.Draw(spriteBatch);
                        break;
                }
            }
            foreach (BuyTableEntry bte in entries)
                bte.Draw(spriteBatch);
        }

        ///<summary>
        ///Updatet sich selbst.
        ///</summary>
        public void Update() 
        {
            foreach (DashboardButton button in buttons)
            {
                switch (button.Caption) // Updatet je nach Zustand die Dashboard Buttons.
                {
                    case "Kaufen":
                        if (_state == DashboardState.BuyTower)
                        {
                            // Buying is enabled only while the player's money is at least the cost
                            // of the chosen tower; outside BuyTower this button is neither updated
                            // nor changed.
                            if (player.Money >= towerDetail.Cost)
                            {
                                button.isActive = true;
                            }
                            else
                                button.isActive = false;
                            button.Update();
                        }
                        break;
                    case "Entwickeln":
                        if (_state == DashboardState.UpgradeTower)
                        {
                            if (player.Money >= towerDetail.UpgradeCost)
                            {
                                button.isActive = true;
                            }
                            else
                                button.isActive = false;

                            // An UpgradeTo of -1 overrides the money check and keeps the upgrade
                            // button disabled.
                            if (_selectedTower.UpgradeTo == -1)
                                button.isActive = false;

                            button.Update();
                        }
                        else
                        button.isActive = false;
                        break;
                    case "Verkaufen":
                        if (_state == DashboardState.UpgradeTower)
                        {
                            button.isActive = true;
                            button.Update();
                        }
                        else
                            button.isActive = false;
                        break;
                    default:
                        button.Update();
                        break;
                }
            }
            foreach (BuyTableEntry bte in entries)
                bte.Update();

            // Splits the remaining seconds into m:ss. Example: 125 seconds gives sec 5 and min
            // (125-5)/60 = 2, shown as "2:05"; the zero is added only when sec is below 10.
            int sec = waves.secondsToNextWave % 60;
            int min = (waves.secondsToNextWave - sec) / 60;
            NextWaveString = min.ToString() + ":";

            if (sec < 10)
            {
                NextWaveString += "0" + sec.ToString();
            }
            else
                NextWaveString += sec.ToString();
        }

        ///<summary>
        ///Blättert in der BuyTable eine Seite nach vorne.
        ///</summary>
        public void NextTowerPage()
        {
            // Paging forward is blocked only by the flag that the last table rebuild set.
            if (nextpagepossible == true)
                page++;
        }

        ///<summary>
        ///Blättert in der BuyTable eine Seite zurück.
        ///</summary>
        public void PreviousTowerPage()
        {
            // The page never goes below 0.
            if (page != 0)
                page--;
        }

        ///<summary>
        ///Behandelt das Clicken auf den Pause-Button.
        ///</summary>
        private void menubutton_clicked(object sender, DashboardButtonEventArgs e)
        {
            // The event is raised without checking for subscribers, so a handler must be attached
            // before the pause button can be clicked.
            OnPauseClicked(this, new ClickedEventArgs());
        }

        ///<summary>
        ///Aktualisiert die BuyTable.
        ///</summary>
        public void updateTowerBuyTable()
        {
            // Takes base towers only, in table order, six per page. Example: page 2 skips 12 and
            // takes up to 6.
            var tempRows = Globals.waveDS.Towers.Where(a=>a.isbase).Skip(6 * page).Take(6);

            // Old entries are discarded; their chosen state is not carried over, although
            // _chosenTower still refers to the old object.
            entries.Clear();
            int count = 0;

            foreach (WavesDS.TowersRow t in tempRows)
            {
                BuyTableEntry toEnter;
                // The first three entries form the row at y=15 and the next three the row at
                // y=125, each 92 pixels apart from x=15. Example: count 4 lands at (15+1×92, 125)
                // = (107,125).
                if (count < 3)
                {
                    // Needs a texture keyed "buy" plus the tower id in TowerBuyTextures for every
                    // base tower on the page.
                    toEnter = new BuyTableEntry(TowerBuyTextures["buy" + t.id],
                        t.Name, t.id, new Vector2(15 + count * 92, 15), smallfont, _chosenframe,t.Cost,t.Range);
                }
                else
                {
                    toEnter = new BuyTableEntry(TowerBuyTextures["buy" + t.id],
                        t.Name, t.id, new Vector2(15 + (count - 3) * 92, 125), smallfont, _chosenframe, t.Cost, t.Range);
                }

                toEnter.TowerBuyTableEntryClicked += new TowerBuyTableEntryEventHandler(TowerBuyTableEntryClicked);
                entries.Add(toEnter);
                count++;
            }
            // Only a page with fewer than 6 entries ends forward paging; a full page leaves it
            // allowed.
            if (count < 6)
            {
                nextpagepossible = false;
            }
            else
            {
                nextpagepossible = true;
            }
        }

        ///<summary>
        ///Behandelt das clicken auf einen BuyTableEntry.
        ///</summary>
        private void TowerBuyTableEntryClicked(object sender, TowerBuyTableEntryEventArgs e)
        {
            // Selecting an entry switches to BuyTower. The table is cleared and then only the
            // clicked entry is marked, so at most one frame is drawn.
            _chosenTower = (BuyTableEntry)sender;
            _state = DashboardState.BuyTower;

            foreach (BuyTableEntry bte in entries)
                bte.Chosen = false;
            _chosenTower.Chosen = true;

            // The final true tells TowerDetail it is describing a purchase; t_Clicked passes false
            // for a placed tower.
            towerDetail = new TowerDetail(_chosenTower.TowerID, TowerBuyTextures, new Vector2(15, 425), new SpriteFont[] {font,smallfont},TypeTextures,true);
        }

        ///<summary>
        ///Markiert einen Eintrag in der BuyTowerTable als gewählten Turm.
        ///</summary>
        public void SelectBuyTableEntry(int index)
        {
            // An index past the last entry on the current page is ignored; the handler receives
            // null event args, which it does not read.
            if (index < entries.Count)
            {
                TowerBuyTableEntryClicked(entries[index], null);
            }
        }

        ///<summary>
        ///Der EventHandler, der aufgerufen wird, wenn ein Neuer Turm in der Map erstellt wird.
        ///Verdrahtet sich auf dessen Events.
        ///</summary>
        public void player_TowerCreated(object sender, TowerCreatedEventArgs e, Tower t)
        {
            t.Clicked += new ClickedEventArgsHandler(t_Clicked); // Anmelden, damit man Türme anklicken kann.

            // If a tower is already selected when a new one is built, the panel switches to the
            // new tower.
            if (_state == DashboardState.UpgradeTower) // siehe t_Clicked.
                t_Clicked(t, null);
        }

        ///<summary>
        ///Der EventHandler, der aufgerufen wird,
        ///wenn ein Turm angeklickt wird.
        ///</summary>
        private void t_Clicked(object sender, ClickedEventArgs e)
        {
            this._selectedTower = (Tower)sender;
            // The detail view is rebuilt from the clicked tower's TowerType, and the state becomes
            // UpgradeTower, which shows the range circle, the upgrade and sell buttons and this
            // detail.
            towerDetail = new TowerDetail(_selectedTower.TowerType, TowerBuyTextures,
                new Vector2(15, 425), new SpriteFont[] { font, smallfont }, TypeTextures, false);

            _state = DashboardState.UpgradeTower;
        }

        #endregion Methoden
    }
}
