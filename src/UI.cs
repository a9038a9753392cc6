/*
 * Static text helpers for the client. WriteVehicleUI reads speed, gear, fuel, oil, engine heat and
 * turbo pressure from the player's current vehicle. It draws each label with AddText at
 * screen-fraction positions. Notification shows help text, and ChatMessage posts a line through
 * the chat:addMessage event.
 */
using System;
using CitizenFX.Core;
using static CitizenFX.Core.Native.API;

namespace MyResource
{
    class UI : BaseScript
    {
        /// <summary>
        /// Labels are green when the feature is on and red when off. The seatbelt label appears
        /// only when IsSeatBelt is true; the cruise label is always drawn.
        /// </summary>
        public static void WriteVehicleUI(bool IsSeatBelt, bool seatBeltState, bool cruiseControl) {
            int vehicle = GetVehiclePedIsIn(GetPlayerPed(-1), false);

            // Speed in km/h
            float speed = Game.PlayerPed.CurrentVehicle.Speed * 3.6f;

            float fuelLevel = GetVehicleFuelLevel(vehicle);
            float oilLevel = GetVehicleOilLevel(vehicle);
            int gear = GetVehicleCurrentGear(vehicle);
            float heat = GetVehicleEngineTemperature(vehicle);
            float boost = GetVehicleTurboPressure(vehicle);

            if (IsSeatBelt) {
                string seatBeltText = "~g~SEATBELT";
                if (seatBeltState == false) {
                    seatBeltText = "~r~SEATBELT";
                }
                AddText(seatBeltText, 0.7f, new Vector2(0.01f, 0.05f));
            }
            string cruiseText = "~g~CRUISE";
            if (cruiseControl == false) {
                cruiseText = "~r~CRUISE";
            }
            AddText(cruiseText, 0.7f, new Vector2(0.01f, 0.1f));
            // Speed and heat are floored to whole numbers; turbo pressure and oil keep one decimal
            // place.
            AddText(Math.Floor(speed).ToString(), 1f, new Vector2(0.9f, 0.85f));
            AddText("KM/H", 0.4f, new Vector2(0.95f, 0.87f));
            AddText("Gear:", 0.4f, new Vector2(0.9f, 0.82f));
            AddText(gear.ToString(), 1f, new Vector2(0.95f, 0.8f));

            AddText("Turbo", 0.5f, new Vector2(0.17f, 0.815f));
            AddText("Pressure: ", 0.3f, new Vector2(0.215f, 0.83f));
            AddText(boost.ToString("0.0"), 0.65f, new Vector2(0.23f, 0.8f));

            AddText("Heat: ", 0.5f, new Vector2(0.17f, 0.865f));
            AddText(Math.Floor(heat).ToString(), 0.65f, new Vector2(0.23f, 0.85f));

            AddText("Fuel: ", 0.5f, new Vector2(0.17f, 0.915f));
            AddText(Math.Floor(fuelLevel).ToString(), 0.65f, new Vector2(0.23f, 0.9f));

            AddText("Oil: ", 0.5f, new Vector2(0.17f, 0.965f));
            AddText(oilLevel.ToString("0.0"),0.7f, new Vector2(0.23f, 0.95f));
        }

        /// <summary>
        /// Font, scale and outline must be set before BeginTextCommandDisplayText so they apply to
        /// this text. The same scale is used on both axes.
        /// </summary>
        public static void AddText(string content, float scale, Vector2 position)
        {
            SetTextFont(7);
            SetTextScale(scale, scale);
            SetTextOutline();
            BeginTextCommandDisplayText("STRING");
            AddTextComponentSubstringPlayerName(content);
            EndTextCommandDisplayText(position.X, position.Y);
        }

        /// <summary>
        /// Shown as help text for 10000 ms. Every call to RSMenu and IsPedInShop uses this path.
        /// </summary>
        public static void Notification(string message)
        {
            SetTextComponentFormat("STRING");
            AddTextComponentString(message);
            DisplayHelpTextFromStringLabel(0, false, false, 10000); // 10 seconds
        }

        /// <summary>
        /// Sent locally with a grey colour, the author "Me" and multiline turned on.
        /// </summary>
        public static void ChatMessage(string message)
        {
            TriggerEvent("chat:addMessage", new
            {
                color = new[] { 200, 200, 200 },
                multiline = true,
                args = new[] { "Me", message }
                
            });
        }
    }
}
