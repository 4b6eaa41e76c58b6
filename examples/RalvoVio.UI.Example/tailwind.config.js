const colors = require('tailwindcss/colors');

/** @type {import('tailwindcss').Config} */
module.exports = {
  content: ['../../src/**/*.{razor,cs}', './Components/**/*.razor', './*.cs'],
  // Class names the components build at run time, which no source file spells out.
  safelist: [
    { pattern: /^border-(neutral|primary|success|warning|error|info)-(500|600)$/ }, // Loader ring: its text-* colour as border-*
    { pattern: /^grid-cols-([1-9]|1[0-2])$/ }, // Grid: grid-cols-{ColumnCount}
  ],
  darkMode: 'class',
  theme: {
    extend: {
      colors: {
        primary: colors.blue,
        success: colors.green,
        warning: colors.amber,
        error: colors.red,
        info: colors.sky,
        neutral: colors.neutral,
      },
    },
  },
};
