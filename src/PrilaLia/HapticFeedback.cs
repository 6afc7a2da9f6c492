/*
 * Wraps one feedback generator, identified by an integer id, through static helpers that take that
 * id. The constructor instantiates the generator and then prepares it. Trigger fires it and
 * prepares it again.
 */
using UnityEngine;

namespace PrilaLia
{
    public class HapticFeedback
    {
        protected int m_id;

        public HapticFeedback(int id)
        {
            m_id = id;
            _instantiateFeedbackGenerator(m_id);
            _prepareFeedbackGenerator(m_id);
        }

        private static void _instantiateFeedbackGenerator(int id)
        {
        }

        private static void _prepareFeedbackGenerator(int id)
        {
        }

        private static void _triggerFeedbackGenerator(int id)
        {
        }

        private static void _releaseFeedbackGenerator(int id)
        {
        }

        public void Trigger()
        {
            _triggerFeedbackGenerator(m_id);
            _prepareFeedbackGenerator(m_id);
        }
    }
}
